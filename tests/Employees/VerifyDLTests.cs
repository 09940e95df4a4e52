using System;
using Xunit;

namespace HQ.Tests.Employees
{
    /// <summary>
    /// J52 (Verify DL) and the licence swipe EditPerson and VerifyEmployee read: a Texas card's
    /// three tracks.
    /// </summary>
    // no window: the text comes from VerifyDL.Describe, which the window shows as it is
    public class VerifyDLTests
    {
        private static string Swipe(string inExpiry)
        {
            return "%TXAUSTIN^DOE$JOHN$QUINCY^123 MAIN ST^?"
                + ";6360151234567=" + inExpiry + "19800101?"
                + "%!!787011234  C " + new string(' ', 14) + "2507170BRNBLU?";
        }

        private static string Verify(string inSwipe)
        {
            bool expired;
            string text = VerifyDL.Describe(inSwipe, DateTime.Today, out expired);
            Assert.Equal(expired, text.Contains("EXPIRED") || text.Contains("not a readable"));
            return text;
        }

        [Fact]
        public void Swipe_ShowsTheHolderAndWhetherTheLicenceIsCurrent()
        {
            string current = Verify(Swipe("4912"));
            Assert.Contains("DOE, JOHN QUINCY", current);
            Assert.Contains("Licence 1234567 (TX) expires " + new DateTime(2049, 12, 31).ToShortDateString(), current);
            Assert.DoesNotContain("EXPIRED", current);

            Assert.Contains("EXPIRED", Verify(Swipe("1907")));
            Assert.Contains("not a readable driver licence", Verify("123456789"));
        }

        [Fact]
        public void ParseScanData_GivesTheFieldsEditPersonFillsIn()
        {
            string[] f = VerifyDL.ParseScanData(Swipe("2507"));
            Assert.Equal(new[] { "DOE", "JOHN", "QUINCY", "123 MAIN ST", "AUSTIN", "TX", "78701", "1234567", "2507", "C", "19800101", "2" }, f);

            // without the third track the zip, class and sex stay unknown; without the second
            // it is no licence
            string twoTracks = Swipe("2507");
            string[] g = VerifyDL.ParseScanData(twoTracks.Substring(0, twoTracks.LastIndexOf('%')));
            Assert.Null(g[6]);
            Assert.Null(g[11]);
            Assert.Null(VerifyDL.ParseScanData("%TXAUSTIN^DOE$JOHN^1 A ST^?"));
        }

        [Fact]
        public void ExtractField_WalksTheTracksAsVerifyEmployeeDoes()
        {
            // VerifyEmployee.ProcessTXDL: %, TX, three ^ fields, ?, ;, six digit IIN, number to =
            string s = Swipe("2507");
            int pos = 0;
            Assert.Equal("%", VerifyDL.ExtractField(s, ref pos, 1));
            Assert.Equal("TX", VerifyDL.ExtractField(s, ref pos, 2));
            Assert.Equal("AUSTIN", VerifyDL.ExtractField(s, ref pos, 13, '^'));
            Assert.Equal("DOE$JOHN$QUINCY", VerifyDL.ExtractField(s, ref pos, 35, '^'));
            Assert.Equal("123 MAIN ST", VerifyDL.ExtractField(s, ref pos, 0, '^'));
            Assert.Equal("?", VerifyDL.ExtractField(s, ref pos, 1));
            Assert.Equal(";", VerifyDL.ExtractField(s, ref pos, 1));
            Assert.Equal("636015", VerifyDL.ExtractField(s, ref pos, 6));
            Assert.Equal("1234567", VerifyDL.ExtractField(s, ref pos, 0, '='));

            // a field that fills its length stops there; past the end fields are empty
            pos = 0;
            Assert.Equal("%TXAU", VerifyDL.ExtractField(s, ref pos, 5, '^'));
            pos = s.Length;
            Assert.Equal("", VerifyDL.ExtractField(s, ref pos, 3));
        }
    }
}
