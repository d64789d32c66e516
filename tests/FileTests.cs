/*
 * Drives the site's file functions through Visitor and checks the files they read or write under
 * the served web root, reached with Visitor.Path. Inputs are written before the session whose
 * function reads them. Files that a later session start would also read are deleted in finally
 * blocks.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests {
    /// <summary>The application's file functions, called through the running site.</summary>
    public class FileTests {
        [Fact]
        public void LogoSubAppendsTimestampedEventsToTheLog() {
            // A fresh Guid keeps the text unique, so the match cannot hit an event left by an
            // earlier run.
            string text = "event " + Guid.NewGuid();
            using (var visitor = new Visitor()) {
                visitor.Call("logo_sub", "127.0.0.1", text);
            }
            // Each event must be 21 digits, the address and the text, joined by '|'.
            Assert.Contains(XElement.Load(Visitor.Path("settings_global/log.xml")).Elements("Event"),
                e => System.Text.RegularExpressions.Regex.IsMatch(e.Value, "^[0-9]{21}\\|127\\.0\\.0\\.1\\|" + text + "$"));
        }

        [Fact]
        public void StatiSubCountsPerGroupAndLeavesUnknownGroupsAlone() {
            string path = Visitor.Path("settings_global/settings_sub.xml");
            using (var visitor = new Visitor()) {
                // Bracketed letters and case do not matter: both spellings count into
                // page/counted. The expected 1 assumes no count stored before.
                visitor.Call("stati_sub", "Page[s]", "Counted[S]");
                Assert.Equal("1", XElement.Load(path).Element("page").Element("counted").Value);
                visitor.Call("stati_sub", "page", "COUNTED");
                Assert.Equal("2", XElement.Load(path).Element("page").Element("counted").Value);

                string before = File.ReadAllText(path);
                // An unknown group leaves the file exactly as it was.
                visitor.Call("stati_sub", "nogroup", "counted");
                Assert.Equal(before, File.ReadAllText(path));
            }
        }

        [Fact]
        public void GetHtmlTextFuncReturnsTheTextBetweenTheMarkers() {
            // Markers match without regard to case; with no stop marker the text runs to the end,
            // and a missing file gives one empty line.
            File.WriteAllText(Visitor.Path("texts/both.htm"), "<p>head</p><!--START-->Hello<!--stop--><p>tail</p>");
            File.WriteAllText(Visitor.Path("texts/open.htm"), "<p>head</p><!--start-->Hello to the end");
            using (var visitor = new Visitor()) {
                Assert.Equal(new[] { "Hello" }, visitor.Call("get_html_text_func", "~/texts/both.htm"));
                Assert.Equal(new[] { "Hello to the end" }, visitor.Call("get_html_text_func", "~/texts/open.htm"));
                Assert.Equal(new[] { "" }, visitor.Call("get_html_text_func", "~/texts/missing.htm"));
            }
        }

        [Fact]
        public void UrgentMessagesKeepPastDatedWellFormedFilesOnly() {
            // Each file holds text^year^month^day and then ]):. Only 1 and 5 qualify: 2 is dated
            // ahead, 3 has no text, 4 no date, 6 is not .txt.
            File.WriteAllText(Visitor.Path("images/UrgentMessages/1.txt"), "Past^2020^01^31]):");
            File.WriteAllText(Visitor.Path("images/UrgentMessages/2.txt"), "Future^2999^01^31]):");
            File.WriteAllText(Visitor.Path("images/UrgentMessages/3.txt"), "^2020^01^31]):");
            File.WriteAllText(Visitor.Path("images/UrgentMessages/4.txt"), "Bad^not a date]):");
            File.WriteAllText(Visitor.Path("images/UrgentMessages/5.txt"), "Also past^2021^06^01]):");
            File.WriteAllText(Visitor.Path("images/UrgentMessages/6.htm"), "Not a text file^2020^01^31]):");
            using (var visitor = new Visitor()) {
                // The texts come in file-name order, each after its length in two digits: 04 for
                // Past, 09 for Also past.
                Assert.Equal(new[] { "0204Past09Also past" }, visitor.Page("f=get_urgent_messages&s=s_UrgentMessages"));
            }
        }

        [Fact]
        public void WriteLStringsAreReadBackAndAMissingOrBrokenFileIsReported() {
            string path = Visitor.Path("settings_global/expinit.gz");
            using (var visitor = new Visitor()) {
                try {
                    // With no file read_L answers status 2, after write_L 0 and the eight strings,
                    // and for a file that is not gzip 1.
                    Assert.Equal("2", visitor.Call("read_L")[0].Split('|')[0]);
                    Assert.Equal(new[] { "0" }, visitor.Call("write_L", "|a|b|c|d|e|f|g|h"));
                    Assert.Equal(new[] { "0|a|b|c|d|e|f|g|h" }, visitor.Call("read_L"));
                    File.WriteAllText(path, "not compressed");
                    Assert.Equal("1", visitor.Call("read_L")[0].Split('|')[0]);
                } finally {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void LicenceFileThatFailsTheCheckIsReported() {
            string expinit = Visitor.Path("settings_global/expinit.gz");
            string adc = Visitor.Path("settings_global/settings_adc.gz");
            try {
                using (var visitor = new Visitor()) {
                    // Site status, signature and stored scope all fit; the 30 characters of the
                    // address do not carry their checksum.
                    visitor.Call("write_L", "|0|Cx|key|ABCDEFGHIJKLMNOPQRSTUVWXYZabcd|t1|t2|t3|t4");
                }
                // The file is written after the first session, so only the next session start sees
                // both files; BinaryWriter puts each string's length before it.
                using (var writer = new BinaryWriter(new GZipStream(File.Create(adc), CompressionMode.Compress))) {
                    writer.Write("7");
                    writer.Write("Stored label");
                    writer.Write("t5");
                }
                using (var visitor = new Visitor()) {
                    // The check runs at this session's start and reports this test block, the
                    // error label and status 1.
                    Assert.Equal(new[] { "001007", "Reg file error", "1" }, visitor.Session("s_TestBlock", "s_LabelLicense", "s_Status"));
                }
            } finally {
                File.Delete(expinit);
                File.Delete(adc);
            }
        }
    }
}
