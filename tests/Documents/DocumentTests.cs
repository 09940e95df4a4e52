/*
 * Files documents through EditDocument and its preview control, then checks what lands in the
 * documents table and what the lists show. Private members are reached by reflection: Field reads
 * a private field, and Call picks a method overload by the runtime types of its arguments, so
 * private handlers and async saves run as the program would run them. Test PDFs are rendered from
 * HTML with Syncfusion into the temp folder, and their text is read back with Syncfusion's parser
 * to prove placed text was written into the file. The quick list and mandatory-document tests
 * insert rows directly and check what is read back after reopening or reviewing.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.DocumentSup;
using Xunit;

namespace HQ.Tests.Documents
{
    /// <summary>
    /// J167/J168: a file filed as a document through EditDocument, with a field placed on it; J170:
    /// the quick list; J172: mandatory documents of a test series and their review.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class DocumentTests
    {
        private readonly TestDatabase mDb;

        public DocumentTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Throws a NullReferenceException, not an assertion, when no private instance field has
        /// this name.
        /// </summary>
        private static object Field(object inObj, string inName)
        {
            return inObj.GetType().GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inObj);
        }

        /// <summary>
        /// A method matches when its parameter count equals the argument count and each argument is
        /// null, goes to a by-ref parameter, or is an instance of the parameter type. Methods
        /// declared on the object's own type come before inherited ones, and First throws if none
        /// match. For by-ref parameters Invoke writes the results back into inArgs, which is how
        /// GetFileData's flags are read below.
        /// </summary>
        private static object Call(object inObj, string inName, params object[] inArgs)
        {
            // the overload whose parameters take the arguments (Load has three)
            MethodInfo method = inObj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(m => m.Name == inName && m.GetParameters().Length == inArgs.Length && m.GetParameters().Zip(inArgs,
                    (p, a) => a == null || p.ParameterType.IsByRef || p.ParameterType.IsInstanceOfType(a)).All(b => b))
                .OrderBy(m => m.DeclaringType == inObj.GetType() ? 0 : 1).First();
            return method.Invoke(inObj, inArgs);
        }

        /// <summary>
        /// A one-page PDF with the given text, as a scanner or a user would hand one in.
        /// </summary>
        internal static string PdfFile(string inText)
        {
            // A GUID in the name keeps files from parallel or repeated runs apart.
            string path = Path.Combine(Path.GetTempPath(), "hqdoc-" + Guid.NewGuid().ToString("N") + ".pdf");
            new Syncfusion.HtmlConverter.HtmlToPdfConverter(Syncfusion.HtmlConverter.HtmlRenderingEngine.Blink)
                .Convert("<p>" + inText + "</p>", "").Save(path);
            return path;
        }

        internal static string PdfText(byte[] inPdf)
        {
            // Only the first page is read; the files made by PdfFile have one.
            return new Syncfusion.Pdf.Parsing.PdfLoadedDocument(inPdf).Pages[0].ExtractText();
        }

        private static PrimaryKey GeneralType(ConnMgr inConnMgr, PrimaryKey.EOwner inCategory)
        {
            Query q = new Query(inConnMgr, "SELECT PK_Index FROM doctypes WHERE Category=@Category AND Descr=@Descr", "doctypes");
            q.AddInputParameter("@Category", (int)inCategory);
            q.AddInputParameter("@Descr", "General");
            // Rows[0] throws if no General type exists for the category.
            PrimaryKey key = new PrimaryKey(q.Run().Rows[0]);
            q.Close();
            return key;
        }

        private static DataRow Document(ConnMgr inConnMgr, string inDescr)
        {
            Query q = new Query(inConnMgr, "SELECT * FROM documents WHERE Descr=@Descr", "documents");
            q.AddInputParameter("@Descr", inDescr);
            DataTable dt = q.Run();
            q.Close();
            // Single asserts that exactly one document carries the description, which the random
            // suffix makes unique.
            return Assert.Single(dt.Rows.Cast<DataRow>());
        }

        [Fact]
        public void AddedDocumentIsStoredWithItsPlacedText()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string path = PdfFile("Lease agreement");
            string descr = "Lease " + Guid.NewGuid().ToString("N").Substring(0, 6);

            // Documents.b_Add_Click opens it this way; the user browses to the file and adds text
            using (EditDocument dlg = new EditDocument(connMgr, null, GeneralType(connMgr, PrimaryKey.EOwner.eUnknown), PrimaryKey.EOwner.eUnknown, null, false, null, true))
            {
                dlg.Show();
                Call(dlg, "LoadFileIntoBrowser", path);
                Call(dlg, "SetupFileInfo", path);
                ((TextBox)Field(dlg, "t_Descr")).Text = descr;
                object preview = Field(dlg, "pb_Preview");
                // Single throws unless exactly one tool in the panel has this text.
                Control addText = ((Panel)Field(dlg, "p_Tools")).Controls.Cast<Control>().Single(c => c.Text == "Add Text");
                Call(addText, "CreateElement", preview, new System.Drawing.Point(80, 400));
                // the new element opens its editor on the page; the user types into it
                ((Control)preview).Controls.OfType<TextBox>().Single(t => t.Visible).Text = "Signed by tenant";
                // the save's awaits come back through the form's message loop, as in the program
                SynchronizationContext before = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                try
                {
                    // DoActualSave gives back a Task, which Call returns as object.
                    Task save = (Task)Call(dlg, "DoActualSave");
                    // a save that never completes fails the test instead of holding the run
                    DateTime deadline = DateTime.Now.AddMinutes(1);
                    // Pumping messages lets the save's continuations, posted to the form's
                    // context, run on this thread; Sleep(1) keeps the loop from spinning.
                    while (!save.IsCompleted && DateTime.Now < deadline)
                    {
                        Application.DoEvents();
                        Thread.Sleep(1);
                    }
                    Assert.True(save.IsCompleted, "the save did not complete");
                    // GetResult rethrows any exception from the completed save, so a failed save
                    // fails the test.
                    save.GetAwaiter().GetResult();
                }
                finally
                {
                    // The previous context is restored so that later code on this thread does not
                    // post to this one.
                    SynchronizationContext.SetSynchronizationContext(before);
                }
            }

            DataRow row = Document(connMgr, descr);
            // Only the file's name is stored, without the temp folder.
            Assert.Equal(Path.GetFileName(path), row["FileName"]);
            // Both the rendered text and the placed text must be inside the stored PDF, not kept
            // beside it.
            string text = PdfText((byte[])row["FileData"]);
            Assert.Contains("Lease agreement", text);
            Assert.Contains("Signed by tenant", text);

            // File > Documents & Forms lists it
            using (HQ.Documents docs = new HQ.Documents(connMgr))
            {
                ListView lv = (ListView)Field(docs, "lv_Docs");
                Assert.Contains(lv.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == descr);
            }
        }

        /// <summary>
        /// The view hands back no file for a stored document shown and left as it was (the stored
        /// file stays), and a file read from disk as it was read, not new (it keeps its own date).
        /// </summary>
        [Fact]
        public void UnchangedFilesAreNotRewritten()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string path = PdfFile("Unchanged");
            byte[] bytes = File.ReadAllBytes(path);
            // The row is written directly, with the PDF's exact bytes, so that the view's output
            // can be compared with them.
            NonQuery nq = new NonQuery(connMgr, "INSERT documents SET FileName=@FileName, Descr=@Descr, FileDate=@FileDate, FileData=@FileData, Owner=0");
            nq.AddInputParameter("@FileName", "unchanged.pdf");
            nq.AddInputParameter("@Descr", "Unchanged " + Guid.NewGuid().ToString("N").Substring(0, 6));
            nq.AddInputParameter("@FileDate", DateTime.Now);
            nq.AddInputParameter("@FileData", bytes);
            PrimaryKey key = nq.Run("documents");
            nq.Close();

            using (EditDocument dlg = new EditDocument(connMgr, key))
            {
                dlg.LoadDocument(key);
                object preview = Field(dlg, "pb_Preview");
                // The two booleans are GetFileData's by-ref flags; Invoke writes their new values
                // back into this array.
                object[] args = { false, false };
                // Null means no file is handed back for the document shown as it was stored.
                Assert.Null(Call(preview, "GetFileData", args));

                // The one-argument Load is chosen by Call, since only the path is passed.
                Call(preview, "Load", path);
                args = new object[] { false, false };
                Assert.Equal(bytes, (byte[])Call(preview, "GetFileData", args));
                // The first flag comes back false, which matches the summary's "not new" for a
                // file read from disk.
                Assert.False((bool)args[0]);
            }
        }

        [Fact]
        public void QuickListKeepsTheUsersDocuments()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = "Handbook " + Guid.NewGuid().ToString("N").Substring(0, 6);
            NonQuery nq = new NonQuery(connMgr, "INSERT documents SET FileName=@FileName, Descr=@Descr, Owner=0");
            nq.AddInputParameter("@FileName", "handbook.pdf");
            nq.AddInputParameter("@Descr", descr);
            PrimaryKey key = nq.Run("documents");
            nq.Close();

            using (DocumentsQuickList ql = new DocumentsQuickList(connMgr))
            {
                // The list item carries the document's key with the file name and description as
                // its texts.
                Call(ql, "AddDoc", new PKListItem(key, new[] { "handbook.pdf", descr }));
            }
            // A fresh instance must show the document, so the addition was kept beyond the first
            // form.
            using (DocumentsQuickList ql = new DocumentsQuickList(connMgr))
            {
                ListView lv = (ListView)Field(ql, "lv_Docs");
                Assert.Contains(lv.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == descr);
            }
        }

        /// <summary>
        /// A mandatory document of a test series counts as waiting until the user reviews it; a
        /// second review only moves the date.
        /// </summary>
        [Fact]
        public void MandatoryDocumentWaitsUntilReviewed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NonQuery nq = new NonQuery(connMgr, "INSERT testseries SET FK_Employees=NULL");
            PrimaryKey series = nq.Run("testseries");
            nq.Reset("INSERT documents SET FileName=@FileName, Descr=@Descr, Owner=@Owner, OwnerKey=@OwnerKey, DocOptions=@DocOptions");
            nq.AddInputParameter("@FileName", "release.pdf");
            nq.AddInputParameter("@Descr", "Release");
            nq.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
            nq.AddInputParameter("@OwnerKey", series);
            // The Mandatory option is what makes the series count this document as waiting.
            nq.AddInputParameter("@DocOptions", (int)DocSupport.EDocOptions.Mandatory);
            PrimaryKey doc = nq.Run("documents");
            nq.Close();

            Assert.True(MandatoryDocuments.HasMandatoryDocuments(connMgr, series));
            Assert.False(MandatoryDocuments.IsDocumentReviewed(connMgr, doc));
            MandatoryDocuments.MarkDocumentReviewed(connMgr, doc, null);
            // Reviewing a second time must not add a row; the count below expects one review row
            // for the document.
            MandatoryDocuments.MarkDocumentReviewed(connMgr, doc, null);
            Assert.True(MandatoryDocuments.IsDocumentReviewed(connMgr, doc));
            Assert.False(MandatoryDocuments.HasMandatoryDocuments(connMgr, series));
            // Counts the docreview rows for the document.
            Assert.Equal(1L, Convert.ToInt64(Query.QuickQuery(connMgr, "FK_Documents", doc, "docreview", "COUNT(*)")[0]));

            using (MandatoryDocuments win = new MandatoryDocuments(connMgr, series))
            {
                ListViewItem item = Assert.Single(((ListView)Field(win, "lv_Docs")).Items.Cast<ListViewItem>());
                // The third column of the reviewed document is expected to hold its review date.
                Assert.NotEqual("", item.SubItems[2].Text);
            }
        }
    }
}
