/*
 * Checks what the site sets up when a visitor's session starts and how its gate and error page
 * respond, through Visitor requests. Tests that change files under the web root restore or delete
 * them in finally blocks, since later session starts read them. Visitor.Session gives one line per
 * key, in the order asked.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests {
    public class SiteTests {
        /// <summary>
        /// Shown by the error page when no message is stored in the session.
        /// </summary>
        private const string DefaultErrorText = "To continue, please send the next";

        [Fact]
        public void ErrorPageIsServedAfterTheSessionStartReadTheSettingsAndFolders() {
            using (var visitor = new Visitor()) {
                Assert.Contains(DefaultErrorText, visitor.Get("/errorpagebase.aspx"));

                string[] session = visitor.Session("s_Version", "s_PortalStatus", "s_TitleText1", "s_MenuFolders", "s_Slider");
                // Version, portal status and title come from the settings; folder count and slider
                // depend on the folders present, so only their form is checked.
                Assert.Equal(new[] { "1.0", "1", "Back end" }, session.Take(3));
                Assert.Matches("^[0-9]+$", session[3]);
                Assert.StartsWith("PR", session[4]);
            }
        }

        [Fact]
        public void SessionStartReadsFoldersMetaFilesSliderAndLicenceResult() {
            foreach (string folder in new[] { "images/menu/m1", "images/menu/m2", "images/menu/m3", "images/gallery/g1",
                                              "images/gallery/g2", "images/gallery/g3", "documents/d1", "documents/d2" }) {
                Directory.CreateDirectory(Visitor.Path(folder));
            }
            // The announcement's first line is 200 characters long; the header's first line is
            // empty.
            File.WriteAllText(Visitor.Path("images/meta_data/announcement.txt"), new string('a', 200) + "\nsecond line");
            File.WriteAllText(Visitor.Path("images/meta_data/header.txt"), "\nthe first line is empty");
            File.WriteAllText(Visitor.Path("images/slider/b.png"), "b");
            File.WriteAllText(Visitor.Path("images/slider/a.jpg"), "a");
            File.WriteAllText(Visitor.Path("images/slider/notes.txt"), "not an image");
            try {
                using (var visitor = new Visitor()) {
                    string[] session = visitor.Session("s_MenuFolders", "s_MenuFolder1", "s_MenuFolder2", "s_MenuFolder3",
                        "s_GalleryFolders", "s_GalleryFound", "s_DocumentFolders", "s_Announce", "s_Header", "s_Slider",
                        "s_TestBlock", "s_LabelLicense", "s_Status");

                    Assert.Equal("2", session[0]);
                    // Names are sorted, so the test does not depend on their order.
                    Assert.Equal(new[] { "m1", "m2", "m3" }, session.Skip(1).Take(3).OrderBy(s => s));
                    // Three gallery folders give 2, two document folders 1; the announcement is
                    // cut to 160 characters; the slider skips notes.txt and lists a.jpg before
                    // b.png, each after position and length in two digits (01 05, 02 05).
                    Assert.Equal(new[] { "2", "1", "1", new string('a', 160), "", "PR20105a.jpg0205b.png" }, session.Skip(4).Take(6));
                    // With no licence file the check reports this test block, the error label and
                    // status 1.
                    Assert.Equal(new[] { "110000", "Reg file error", "1" }, session.Skip(10));
                }
                // A first page in a folder without images\menu and images\slider starts the session too.
                File.Copy(Visitor.Path("call.aspx"), Visitor.Path("sub/call.aspx"), true);
                using (var visitor = new Visitor()) {
                    // From sub/ the menu count is 0 and the slider PR0; the raw page ends each
                    // value with a newline.
                    Assert.Equal("0\nPR0\n", visitor.Get("/sub/call.aspx?s=s_MenuFolders&s=s_Slider"));
                }
                Assert.Contains(XElement.Load(Visitor.Path("settings_global/log.xml")).Elements("Event"),
                    e => e.Value.EndsWith("|Found header.txt and empty file."));
            } finally {
                // Removed so later sessions do not read these meta files.
                Directory.Delete(Visitor.Path("images/meta_data"), true);
            }
        }

        [Fact]
        public void GateShowsPortalOnceUnlessThePortalStatusIsOne() {
            string settingsPath = Visitor.Path("carriersite/settings_global/settings.xml");
            string settings = File.ReadAllText(settingsPath);
            try {
                // Portal status 0 turns the gate on for a new session; finally puts the settings
                // back.
                File.WriteAllText(settingsPath, settings.Replace("<s_PortalStatus>1<", "<s_PortalStatus>0<"));
                using (var visitor = new Visitor()) {
                    foreach (string page in new[] { "/call.aspx?s=s_PortalStatus", "/errorpagebase.aspx" }) {
                        // Both pages show the gate text exactly once.
                        Assert.Single(Regex.Matches(visitor.Get(page), "The site is not open").Cast<Match>());
                    }
                }
            } finally {
                File.WriteAllText(settingsPath, settings);
            }
            using (var visitor = new Visitor()) {
                Assert.Equal(new[] { "1" }, visitor.Session("s_PortalStatus"));
                // A handler without session state is not sent to the portal: an unknown resource
                // is an error.
                Assert.Contains(DefaultErrorText, visitor.Get("/WebResource.axd?d=unknown"));
            }
            // A client that sends no User-Agent starts a session too.
            using (var client = new System.Net.Http.HttpClient()) {
                // With no User-Agent, call.aspx still answers the stored value and a newline.
                Assert.Equal("1\n", client.GetStringAsync(Visitor.Url + "/call.aspx?s=s_PortalStatus").Result);
            }
        }

        [Fact]
        public void ErrorPageShowsTheMessageStoredInTheSession() {
            using (var visitor = new Visitor()) {
                // The message is stored in the session through call.aspx; escaping keeps < intact.
                visitor.Page("set=exceptionMessage&v=" + Uri.EscapeDataString("Disk full: < 1 MB free"));
                string page = visitor.Get("/errorpagebase.aspx");
                // The stored message is shown HTML-encoded in place of the default text.
                Assert.Contains("Disk full: &lt; 1 MB free", page);
                Assert.DoesNotContain(DefaultErrorText, page);
            }
        }
    }
}
