/*
 * Tests signature forms end to end against the test database. Each test inserts an employee, a
 * blank PDF stored as a document, a template of the employee category, one section and one
 * template item, then loads the form through SigDocument.GetDocuments as the employee's window
 * would. The first test completes a section that holds only a data item by starting it. The second
 * draws a stroke on the GetSignature window's tablet by raising mouse events and accepts it. Both
 * save and read the result back by joining sig_docs to documents, then check the stored section
 * mask and the PDF content.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HQ.DocumentSup;
using Xunit;

namespace HQ.Tests.Documents
{
    /// <summary>
    /// J171: an employee's signature form (a template of the employee category) is filled from
    /// the employee's data when its section completes, and saved as the employee's document with
    /// its signed copy row.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class SignatureTests
    {
        /// <summary>
        /// Shared test-database fixture handed in by xUnit through the collection attribute.
        /// </summary>
        private readonly TestDatabase mDb;

        public SignatureTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Inserts a row from name/value pairs and returns the new key: inValues[0] is a parameter
        /// name, inValues[1] its value, inValues[2] the next name, and so on, so the array must
        /// hold an even count.
        /// </summary>
        private static PrimaryKey Insert(ConnMgr inConnMgr, string inSql, string inTable, params object[] inValues)
        {
            NonQuery nq = new NonQuery(inConnMgr, inSql);
            for (int i = 0; i < inValues.Length; i += 2)
            {
                // The pattern match gives key a static type of PrimaryKey, so overload resolution
                // picks the AddInputParameter that takes a key; passing it as object would pick
                // the general overload.
                if (inValues[i + 1] is PrimaryKey key)
                {
                    nq.AddInputParameter((string)inValues[i], key);
                }
                else
                {
                    nq.AddInputParameter((string)inValues[i], inValues[i + 1]);
                }
            }
            // Run with the table name returns the key of the inserted row; the parameters must all
            // be added before this call.
            PrimaryKey added = nq.Run(inTable);
            nq.Close();
            return added;
        }

        [Fact]
        public void CompletedSectionIsSavedAsTheEmployeesSignedDocument()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The random tag goes into the last name and the template name, so the lookups by
            // DocumentName and the text check on the PDF find only this run's rows.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            string lastName = "Zimmer" + tag;
            PrimaryKey employee = Insert(connMgr, "INSERT employees SET FirstName=@First, LastName=@Last", "employees",
                "@First", "Zoe", "@Last", lastName);
            // The blank form is the PDF that DocumentTests.PdfFile builds with the text "Consent
            // form"; the saved copy is checked later for that same text.
            PrimaryKey blank = Insert(connMgr, "INSERT documents SET FileName=@Name, Descr=@Name, FileData=@Data, Owner=0", "documents",
                "@Name", "consent.pdf", "@Data", File.ReadAllBytes(DocumentTests.PdfFile("Consent form")));
            // Category holds the employee owner value, the same owner the GetDocuments calls below
            // ask for.
            PrimaryKey template = Insert(connMgr, "INSERT sig_templates SET TemplateName=@Name, FK_Documents=@Doc, Category=@Category", "sig_templates",
                "@Name", "Consent " + tag, "@Doc", blank, "@Category", (int)PrimaryKey.EOwner.eEmployee);
            // SectionMask 1 is the bit of the template's only section; the saved sig_docs row is
            // later expected to carry the same mask.
            PrimaryKey section = Insert(connMgr, "INSERT sig_templatesections SET FK_SigTemplate=@Template, Name='Consent', SectionMask=1", "sig_templatesections",
                "@Template", template);
            // The only item has a DataSource naming the employee's last name, so that name, with
            // its random tag, is what the saved PDF must contain.
            Insert(connMgr, "INSERT sig_templateitems SET FK_SigTemplateSections=@Section, ItemType=6, Page=0, X=72, Y=200, Width=300, Height=20, DataSource='Employee.LastName'",
                "sig_templateitems", "@Section", section);

            // what EditEmployee's Get Signature lists for the employee
            SigDocument doc = SigDocument.GetDocuments(connMgr, PrimaryKey.EOwner.eEmployee, PrimaryKey.EOwner.eUnknown, null,
                PrimaryKey.EOwner.eEmployee, employee).Single(d => d.DocumentName == "Consent " + tag);
            // The template's PDF must have loaded for the form to be shown or filled.
            Assert.NotNull(doc.DocumentForDisplay);
            // a section of data items only needs no input: starting it completes it
            doc.Start(Assert.Single(doc.Sections));
            // Save reports success as a bool; the rows it wrote are checked directly in the
            // database below.
            Assert.True(doc.Save());

            Query q = new Query(connMgr, "SELECT sig_docs.SectionMask, documents.FileData FROM sig_docs INNER JOIN documents ON documents.PK_Index=sig_docs.FK_Documents " +
                "WHERE sig_docs.Owner=@Owner AND sig_docs.OwnerKey=@OwnerKey AND sig_docs.FK_SigTemplate=@Template", "sig_docs");
            q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
            q.AddInputParameter("@OwnerKey", employee);
            q.AddInputParameter("@Template", template);
            // Exactly one sig_docs row must exist for this employee and template, joined to the
            // document that holds the filled PDF.
            DataRow row = Assert.Single(q.Run().Rows.Cast<DataRow>());
            q.Close();
            Assert.Equal(1, Convert.ToInt32(row["SectionMask"]));
            // PdfText extracts the text of the saved bytes, so both the blank form's own text and
            // the filled-in last name can be searched.
            string text = DocumentTests.PdfText((byte[])row["FileData"]);
            Assert.Contains("Consent form", text);
            Assert.Contains(lastName, text);

            // opened again the same day, the signed copy comes back instead of a new form
            SigDocument again = SigDocument.GetDocuments(connMgr, PrimaryKey.EOwner.eEmployee, PrimaryKey.EOwner.eUnknown, null,
                PrimaryKey.EOwner.eEmployee, employee).Single(d => d.DocumentName == "Consent " + tag);
            Assert.NotNull(again.DateCompleted);
        }

        /// <summary>
        /// Signing by hand: the signing window's tablet takes a stroke, Accept completes the
        /// section, and the saved copy carries the drawn signature.
        /// </summary>
        [Fact]
        public void HandSignedSectionIsSavedWithTheDrawnSignature()
        {
            // Same setup as the first test, with a waiver form and a tagged last name.
            ConnMgr connMgr = mDb.AdminSession();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey employee = Insert(connMgr, "INSERT employees SET FirstName='Sam', LastName=@Last", "employees", "@Last", "Signer" + tag);
            PrimaryKey blank = Insert(connMgr, "INSERT documents SET FileName=@Name, Descr=@Name, FileData=@Data, Owner=0", "documents",
                "@Name", "waiver.pdf", "@Data", File.ReadAllBytes(DocumentTests.PdfFile("Waiver")));
            PrimaryKey template = Insert(connMgr, "INSERT sig_templates SET TemplateName=@Name, FK_Documents=@Doc, Category=@Category", "sig_templates",
                "@Name", "Waiver " + tag, "@Doc", blank, "@Category", (int)PrimaryKey.EOwner.eEmployee);
            PrimaryKey section = Insert(connMgr, "INSERT sig_templatesections SET FK_SigTemplate=@Template, Name='Sign', SectionMask=1", "sig_templatesections",
                "@Template", template);
            // Unlike the first test's item, this one has no DataSource; the section is completed
            // through the signing window instead of by starting it.
            Insert(connMgr, "INSERT sig_templateitems SET FK_SigTemplateSections=@Section, ItemType=1, Page=0, X=72, Y=300, Width=200, Height=60",
                "sig_templateitems", "@Section", section);
            SigDocument doc = SigDocument.GetDocuments(connMgr, PrimaryKey.EOwner.eEmployee, PrimaryKey.EOwner.eUnknown, null,
                PrimaryKey.EOwner.eEmployee, employee).Single(d => d.DocumentName == "Waiver " + tag);
            // The unsigned bytes are kept so that the final assertions can show the image appears
            // only after signing.
            byte[] unsigned = doc.DocumentForDisplay;

            // SignDocument leaves the GetSignature window open and returns, which is why the
            // window can be found in Application.OpenForms next.
            GetSignature.SignDocument(doc, Assert.Single(doc.Sections));
            try
            {
                // Single requires exactly one GetSignature window to be open; a window left over
                // from another test would fail this.
                GetSignature form = (GetSignature)Application.OpenForms.Cast<Form>().Single(f => f is GetSignature);
                // p_Sig is the panel used as the signing tablet, a private field reached by
                // reflection.
                Panel tablet = (Panel)typeof(GetSignature).GetField("p_Sig", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                // OnMouseDown, OnMouseMove and OnMouseUp are protected members of Control, so they
                // are invoked through reflection; raising them on the panel runs the tablet's
                // mouse handlers as a real stroke would.
                MethodInfo raise(string inName) => typeof(Control).GetMethod(inName, BindingFlags.Instance | BindingFlags.NonPublic);
                // Press at (10,10), drag to (120,40) and release there: one line segment for the
                // tablet to record.
                raise("OnMouseDown").Invoke(tablet, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) });
                raise("OnMouseMove").Invoke(tablet, new object[] { new MouseEventArgs(MouseButtons.Left, 0, 120, 40, 0) });
                raise("OnMouseUp").Invoke(tablet, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 120, 40, 0) });
                // Accepting completes the section with the drawn stroke.
                typeof(GetSignature).GetMethod("acceptSignature_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
            }
            finally
            {
                // Run in finally so the signing window is dismissed even when an assertion above
                // fails, keeping it out of later tests' OpenForms.
                GetSignature.CancelSignature(connMgr, false);
            }
            Assert.True(doc.Save());

            // Filtering on SectionMask 1 picks the copy saved with the signed section.
            Query q = new Query(connMgr, "SELECT documents.FileData FROM sig_docs INNER JOIN documents ON documents.PK_Index=sig_docs.FK_Documents " +
                "WHERE sig_docs.OwnerKey=@OwnerKey AND sig_docs.FK_SigTemplate=@Template AND sig_docs.SectionMask=1", "sig_docs");
            q.AddInputParameter("@OwnerKey", employee);
            q.AddInputParameter("@Template", template);
            // Assert.Single fails unless exactly one saved copy matches the employee, template and
            // mask.
            byte[] saved = (byte[])Assert.Single(q.Run().Rows.Cast<DataRow>())["FileData"];
            q.Close();
            // the drawn stroke is placed on the page as an image, which the blank form has none of
            Assert.Matches(@"/Subtype\s*/Image", System.Text.Encoding.ASCII.GetString(saved));
            Assert.DoesNotMatch(@"/Subtype\s*/Image", System.Text.Encoding.ASCII.GetString(unsigned));
        }
    }
}
