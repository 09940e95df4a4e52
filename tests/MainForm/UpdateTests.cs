/*
 * Tests the update checks against versions stored in the hq settings table. One test publishes a
 * client version through the server settings dialog, with an installer file injected in place of
 * the file dialog, and checks the stored row and the client update check. The other inserts a
 * report server version directly and checks that an unknown installed version makes the update
 * required. Each test restores the hq rows in its finally block.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Administration
{
    /// <summary>
    /// A client version published in File > Server Settings (J15) is what the update check finds
    /// (J8); the Report Server check offers the server's version when the installed one is
    /// unknown (J9).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class UpdateTests
    {
        private readonly TestDatabase mDb;

        public UpdateTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Reads a private control by name through reflection; a wrong name fails with a
        /// NullReferenceException.
        /// </summary>
        private static T Field<T>(object inForm, string inName)
        {
            return (T)inForm.GetType().GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inForm);
        }

        [Fact]
        public void PublishedClientVersionIsStoredWithItsInstallerAndFoundByTheCheck()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string installer = Path.GetTempFileName();
            // A five-byte installer, so the stored Data length can be checked exactly as 5.
            File.WriteAllBytes(installer, new byte[] { 1, 2, 3, 4, 5 });
            try
            {
                using (ServerSettings dialog = new ServerSettings(connMgr))
                {
                    dialog.Show();
                    // A version number set high enough that the check should find it newer than
                    // the running client.
                    Field<TextBox>(dialog, "t_CurVersion").Text = "99.1.0.0";
                    Field<TextBox>(dialog, "t_DownloadURL").Text = "http://127.0.0.1/hqsetup.exe";
                    // the file the Upload button's file dialog gives
                    dialog.GetType().GetField("mFileToUpload", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, new FileInfo(installer));
                    // PerformClick goes through the button's click event, saving the version, the
                    // URL and the uploaded file into the HQ2CLIENT_CURVERSION row.
                    Field<Button>(dialog, "b_Save").PerformClick();
                }

                Query q = new Query(connMgr, "SELECT Value, URL, FileName, LENGTH(Data) AS Size FROM hq WHERE Setting=@Setting", "hq");
                q.AddInputParameter("@Setting", "HQ2CLIENT_CURVERSION");
                DataRow row = q.Run().Rows[0];
                q.Close();
                Assert.Equal("99.1.0.0", row["Value"]);
                Assert.Equal(Path.GetFileName(installer), row["FileName"]);
                // LENGTH(Data) in bytes matches the five bytes written.
                Assert.Equal(5L, Convert.ToInt64(row["Size"]));

                (bool found, bool required, string url) = ConnectDialog.CheckForHQUpdate(connMgr);
                Assert.True(found);
                // Publishing alone does not mark the update as required.
                Assert.False(required);
                Assert.Equal("http://127.0.0.1/hqsetup.exe", url);
            }
            finally
            {
                File.Delete(installer);
                // Clears the fields rather than deleting the row. GetServerValue is then called
                // again with its last argument set to true.
                NonQuery nq = new NonQuery(connMgr, "UPDATE hq SET Value=NULL, URL=NULL, FileName=NULL, Data=NULL WHERE Setting=@Setting");
                nq.AddInputParameter("@Setting", "HQ2CLIENT_CURVERSION");
                nq.Run();
                nq.Close();
                connMgr.GetServerValue("HQ2CLIENT_CURVERSION", null, true);
            }
        }

        [Fact]
        public void AnUnknownInstalledReportServerIsOfferedTheServersVersion()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NonQuery nq = new NonQuery(connMgr, "INSERT hq SET Setting=@Setting, Value=@Value, URL=@URL");
            nq.AddInputParameter("@Setting", "REPORTSERVER_CURVERSION");
            nq.AddInputParameter("@Value", "99.0");
            nq.AddInputParameter("@URL", "http://127.0.0.1/rssetup.exe");
            nq.Run();
            nq.Close();
            try
            {
                // The test depends on this machine having no INSTALLED_VERSION setting; that
                // missing value is the unknown installed version.
                Assert.Null(connMgr.ReadMachineSetting("INSTALLED_VERSION", null));
                (bool found, bool required, string url) = ConnectDialog.CheckForReportServerUpdate(connMgr);
                Assert.True(found);
                // With the installed version unknown, the server's version is offered as required,
                // together with its URL.
                Assert.True(required);
                Assert.Equal("http://127.0.0.1/rssetup.exe", url);
            }
            finally
            {
                // The inserted row is deleted, since this test created it.
                nq = new NonQuery(connMgr, "DELETE FROM hq WHERE Setting=@Setting");
                nq.AddInputParameter("@Setting", "REPORTSERVER_CURVERSION");
                nq.Run();
                nq.Close();
            }
        }
    }
}
