/*
 * Two xUnit tests drive the check-in dialog against the shared test database, then read back the
 * rows it wrote. Each test builds its data through PolygraphData and runs the UI inside
 * PolygraphData.InLoop. It pumps messages until a control state or DialogResult shows a step has
 * finished, and asserts on the tables only after the loop ends. The first test hands in a photo
 * and an ID file directly. The second opens the board so the dialog gets the board's test item,
 * answers the payment and fringe dialogs, and confirms the missing-photo and missing-ID prompts.
 */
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
    /// for the examiner and files the ID with the person and the exam; payment and fringe values.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class CheckInJobTests
    {
        /// <summary>
        /// Injected from the collection fixture, so both tests share one database; each makes its
        /// own data through PolygraphData.Make under its own name.
        /// </summary>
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
            // The GUID keeps runs from colliding on the same temp file; its bare file name is what
            // the documents row must carry at the end.
            string idFile = Path.Combine(Path.GetTempPath(), "poly-checkin-id-" + Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap id = new Bitmap(40, 25))
            {
                id.Save(idFile);
            }

            // the dialog loads and saves through async handlers: their awaits come back through the loop
            PolygraphData.InLoop(() =>
            {
                // The examiner is passed in directly and no board item is given; the final checks
                // expect FK_Examiner to equal this examiner.
                CheckInForTest dlg = new CheckInForTest(connMgr, series, d.Examinee, d.Examiner, null, true);
                try
                {
                    dlg.Show();
                    // Save turning enabled is taken as the sign that the async load has finished;
                    // clicking earlier would race it.
                    Assert.True(PolygraphData.PumpUntil(() => PolygraphData.Find<Button>(dlg, "b_Save").Enabled, 20));
                    // what the camera and the ID scanner app hand in
                    PolygraphData.Find<PictureBox>(dlg, "pb_Photo").Image = new Bitmap(30, 40);
                    // The field is non-public, so reflection sets it the way the scanner app
                    // would.
                    typeof(CheckInForTest).GetField("mIDFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(dlg, idFile);
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                    // An OK DialogResult is the only sign here that the async save completed.
                    Assert.True(PolygraphData.PumpUntil(() => dlg.DialogResult == DialogResult.OK, 20));
                }
                finally
                {
                    // Runs even when an assert fails, so the dialog is released and the temp file
                    // removed.
                    dlg.Dispose();
                    File.Delete(idFile);
                }
            });

            DataRow row = PolygraphData.Row(connMgr, "testseries", series);
            // Locked is a bit set: masking with the eCheckedIn value gives nonzero only if that
            // bit is on, whatever other bits are set.
            Assert.NotEqual(0L, Convert.ToInt64(row["Locked"]) & PolygraphData.TestsEnum("ELockStatus", "eCheckedIn"));
            Assert.False(row.IsNull("CheckInTime"));
            Assert.Equal(d.Examiner.Index, (long)row["FK_Examiner"]);
            // Single fails unless exactly one document is filed under this exam as second owner;
            // its first owner must be the examinee.
            DataRow doc = PolygraphData.Rows(connMgr, "SELECT * FROM documents WHERE Owner2=@O AND Owner2Key=@S",
                "@O", (int)PrimaryKey.EOwner.eTestSeries, "@S", series).Single();
            Assert.Equal(d.Examinee.Index, (long)doc["OwnerKey"]);
            Assert.Equal(Path.GetFileName(idFile), doc["Filename"]);
        }

        /// <summary>
        /// J125: with the examinee paying, a payment entered at check-in is linked to the exam, and
        /// the fringe value the test type defines (offered once the exam's data is loaded) is
        /// stored on the exam's result.
        /// </summary>
        [Fact]
        public void CheckInLinksThePaymentAndStoresTheFringeValue()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "CheckInPay");
            PrimaryKey series = d.NewExam(connMgr);
            // The self-pay fee set next, 50, is the amount the linked payment must carry at the
            // end.
            NonQuery nq = new NonQuery(connMgr, "UPDATE testseries SET PaymentBy=1 WHERE PK_Index=@S");
            nq.AddInputParameter("@S", series);
            nq.Run();
            nq.Reset("UPDATE poly_auths SET Fee_SelfPay=50 WHERE PK_Index=@P");
            nq.AddInputParameter("@P", d.PolyAuth);
            nq.Run();
            nq.Close();
            // The default B-000 differs from the B-4711 typed later, so the stored value proves
            // the entry was used.
            PolygraphData.Insert(connMgr, "testfringetypes", "FK_TestTypes", d.TestType, "Name", "Badge Number", "DefTextValue", "B-000");

            PolygraphData.InLoop(() =>
            {
                PolygraphWindow board = new PolygraphWindow(connMgr, null);
                CheckInForTest dlg = null;
                try
                {
                    board.Show();
                    ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                    // Re-evaluated on each pump because the board fills its list asynchronously.
                    Func<PolygraphDetail.TestItem> item = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == series);
                    Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, board));
                    // as the board's Check In makes it
                    dlg = new CheckInForTest(connMgr, series, d.Examinee, null, item(), false);
                    dlg.Show();
                    Assert.True(PolygraphData.PumpUntil(() => PolygraphData.Find<Button>(dlg, "b_Save").Enabled, 20));
                    // The handler answers the payment dialog opened by the click inside this using
                    // block.
                    using (PolygraphData.Answer<HQ.Accounting.PaymentDetails>(pay =>
                    {
                        PolygraphData.Find<RadioButton>(pay, "rb_Cash").Checked = true;
                        PolygraphData.Find<Button>(pay, "b_Save").PerformClick();
                    }))
                    {
                        // The click handler is invoked by name through PolygraphData.Call, as the
                        // board's button would trigger it.
                        PolygraphData.Call(dlg, "b_Payment_Click", null, EventArgs.Empty);
                    }
                    using (PolygraphData.Answer<EditTestFringe>(f =>
                    {
                        // The fringe type inserted above is expected to give the panel exactly one
                        // text box.
                        PolygraphData.Find<Panel>(f, "p_Fringe").Controls.OfType<TextBox>().Single().Text = "B-4711";
                        PolygraphData.Find<Button>(f, "b_Save").PerformClick();
                    }))
                    {
                        PolygraphData.Call(dlg, "b_Other_Click", null, EventArgs.Empty);
                    }
                    // no photo and no ID: both questions answered Yes
                    using (PolygraphData.Confirm())
                    {
                        // Confirm answers the prompts raised during this click.
                        PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                    }
                    Assert.True(PolygraphData.PumpUntil(() => dlg.DialogResult == DialogResult.OK, 20));
                }
                finally
                {
                    // dlg stays null if the item never appeared; DoEvents lets pending messages
                    // run before the board closes.
                    dlg?.Dispose();
                    Application.DoEvents();
                    board.Close();
                }
            });

            DataRow row = PolygraphData.Row(connMgr, "testseries", series);
            Assert.NotEqual(0L, Convert.ToInt64(row["Locked"]) & PolygraphData.TestsEnum("ELockStatus", "eCheckedIn"));
            Assert.False(row.IsNull("FK_Payments"), "the check-in's payment is not linked to the exam");
            Assert.Equal(50m, Convert.ToDecimal(PolygraphData.Row(connMgr, "payments", new PrimaryKey(row, "FK_Payments"))["Amount"]));
            // Fringe values hang off the exam's result, so the join goes through testresults;
            // Single requires exactly one row.
            DataRow fringe = PolygraphData.Rows(connMgr, "SELECT testfringe.TextValue FROM testfringe INNER JOIN testresults ON testresults.PK_Index=testfringe.FK_TestResults WHERE testresults.FK_TestSeries=@S",
                "@S", series).Single();
            Assert.Equal("B-4711", fringe["TextValue"]);
        }
    }
}
