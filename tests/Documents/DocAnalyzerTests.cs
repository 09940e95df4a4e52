using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HQ.DocumentSup;
using Xunit;

namespace HQ.Tests.Documents
{
    /// <summary>
    /// J169: what EditDocument.AnalyzeCurrentDocument does with the page text the reader service
    /// returns (the service itself is not reachable here): the defined document types are found
    /// by their searches, with their pages and values, and the rest of the pages are grouped as
    /// unidentified.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class DocAnalyzerTests
    {
        private readonly TestDatabase mDb;

        public DocAnalyzerTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public async Task PageTextIsIdentifiedWithItsPagesAndNames()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NonQuery nq = new NonQuery(connMgr, "INSERT clients SET Name=@Name");
            nq.AddInputParameter("@Name", "TDCJ Region 2");
            PrimaryKey client = nq.Run("clients");
            // The PMS-34 definition applies through its index fringe 96 (one of the keys it names),
            // here set for this client.
            nq.Reset("REPLACE testfringetypes SET PK_Index=96, Name=@Name, FK_Clients=@FK_Clients, Type=@Type");
            nq.AddInputParameter("@Name", "PMS-34");
            nq.AddInputParameter("@FK_Clients", client);
            nq.AddInputParameter("@Type", 1);     // Tests.EFringeTypes.eFile, a file (index) fringe
            nq.Run();
            nq.Close();

            string[] pages =
            {
                "Cover letter\r\nPlease find enclosed\r\n",
                "",
                "TEXAS DEPARTMENT OF CRIMINAL JUSTICE\r\nForm PMS-34\r\nClient: Doe, Jane\r\nApproving Authority\r\n",
                "Some other page\r\n",
            };
            List<DocAnalyzer.DocDefResult> results = await DocAnalyzer.DocDefinition.Analyze(connMgr, pages, null,
                new PrimaryKey(client.Index, PrimaryKey.EOwner.eClient), null, true);

            DocAnalyzer.DocDefResult pms = Assert.Single(results, r => r.DocDef.Name == "TDCJ PMS-34");
            Assert.True(pms.IsApplicable);
            // the blank page is left out, so the form is the second page of three
            Assert.Equal(1, pms.FirstPage);
            Assert.Equal(1, pms.LastPage);
            string first = "?", last = "?";
            DocAnalyzer.ExtractNames(pms, ref first, ref last);
            Assert.Equal("Jane", first);
            Assert.Equal("Doe", last);

            List<DocAnalyzer.DocDefResult> unknown = results.Where(r => r.IsUnknown).ToList();
            Assert.Equal(new[] { (0, 0), (2, 2) }, unknown.Select(r => (r.FirstPage, r.LastPage)));
        }

        [Fact]
        public void NamesWithoutCommaAreFirstLastAndSeparateFieldsWin()
        {
            DocAnalyzer.DocDefResult r = new DocAnalyzer.DocDefResult(new DocAnalyzer.DocDefinition("x", (PrimaryKey)null, 1));
            r.Results = new List<DocAnalyzer.DocResult>
            {
                new DocAnalyzer.DocResult(new DocAnalyzer.DocSearch("Client: ", false, ".*", DocAnalyzer.DocIder.EData.None, "FullName")) { Value = "John Q Public" },
            };
            string first = null, last = null;
            DocAnalyzer.ExtractNames(r, ref first, ref last);
            Assert.Equal(("John", "Q"), (first, last));

            r.Results.Add(new DocAnalyzer.DocResult(new DocAnalyzer.DocSearch("First: ", false, ".*", DocAnalyzer.DocIder.EData.None, "FirstName")) { Value = "Jack" });
            r.Results.Add(new DocAnalyzer.DocResult(new DocAnalyzer.DocSearch("Last: ", false, ".*", DocAnalyzer.DocIder.EData.None, "LastName")) { Value = "Smith" });
            DocAnalyzer.ExtractNames(r, ref first, ref last);
            Assert.Equal(("Jack", "Smith"), (first, last));
        }
    }
}
