/*
 * Runs the ASP.NET application events for the site and keeps all per-user configuration in
 * Session. At session start, global_settings_read loads settings.xml into Session keys and sets
 * the edition defaults. It then calls get_site_folders, which calls get_meta_files,
 * get_slider_files and, for some editions, get_urgent_messages. Only after that does
 * strArrayEnviro read two gzip files, possibly pass environment data to a web service, and produce
 * the value stored in s_TestBlock, so the folder readers still see s_TestBlock as "0". On each
 * request that has session state, Application_AcquireRequestState sends the user to Portal.aspx
 * unless s_PortalStatus is "1". The other public methods are helpers: XML logging and hit counting
 * with retry loops, string splitting, marker-based HTML extraction, VistaDB stored-procedure
 * wrappers that return string arrays with a status in slot 0 or row 0, and the array-resizing
 * routines those wrappers use.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using VistaDB;
using VistaDB.Provider;
using System.Xml.Linq;
using System.IO;
using System.Net;
using System.IO.Compression;
using WebReference;

namespace ASP {
    /// <summary>
    /// CarrierSite global application class.
    /// </summary>
    public class global_asax : System.Web.HttpApplication {

        /// <summary>
        /// Does no startup work. The class holds no static state, and every setting is loaded per
        /// session in Session_Start.
        /// </summary>
        protected void Application_Start(object sender, EventArgs e) {
        }

        /// <summary>
        /// Nothing is saved at shutdown. Files are written only when events happen, through
        /// logo_sub, stati_sub, write_L and strArrayEnviro.
        /// </summary>
        protected void Application_End(object sender, EventArgs e) {

        }

        /// <summary>
        /// Redirects to the portal page when the portal status is not set.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Application_AcquireRequestState(object sender, EventArgs e) {
            // Any missing or non-"1" portal status, including a missing session value that throws,
            // sends the request to Portal.aspx. A request whose handler takes no session state has
            // no status to check and passes.
            try {
                // The && short-circuits, so Session is indexed only when the handler has session
                // state. The test is plain string equality: a stored value of "01" or " 1" also
                // triggers the transfer.
                if (Context.Session != null && Session["s_PortalStatus"].ToString() != "1") {
                    // Server.Transfer runs Portal.aspx inside the same request without a round
                    // trip to the browser, so the address bar keeps the original URL.
                    Server.Transfer("Portal.aspx");
                }
            } catch (System.Threading.ThreadAbortException) {
                // Server.Transfer ends the request by throwing this; it must pass through.
                throw;
            } catch {
                // This transfer sits in the catch block, outside the try, so a
                // ThreadAbortException it raises propagates normally instead of being caught
                // again.
                Server.Transfer("Portal.aspx");
            }  
        }

        /// <summary>
        /// When the session starts, reads the global parameter from settings.xml.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Session_Start(object sender, EventArgs e) {
            // IndexOf must return a position greater than 0, so a user agent that begins with
            // "AppleWebKit" at index 0 does not match. Clearing Browser.Adapters stops controls
            // from using browser-specific control adapters for matching WebKit agents.
            if (Request.UserAgent != null && Request.UserAgent.IndexOf("AppleWebKit") > 0) {
                Request.Browser.Adapters.Clear();
            }

           //read the configuration file
            global_settings_read(); 
        }

        /// <summary>
        /// Empty. Session keys are simply dropped with the session, and nothing is written back.
        /// </summary>
        void Session_End(object sender, EventArgs e) {
        }

       
        /// <summary>
        /// Reads the Carrier Site settings file settings.xml.
        /// </summary>
        void global_settings_read() { 

            XElement settings_xml = XElement.Load(HttpContext.Current.Server.MapPath("~/carriersite/settings_global/settings.xml"));
            /*
             * general */
            Session["s_Version"]                  = (string)settings_xml.Element("General").Element("s_Version")                        ?? String.Empty;
            // Casting a null XElement to string yields null, so a missing leaf element falls back
            // to the ?? default. A missing section element such as General is not covered: calling
            // .Element on null throws before the cast.
            Session["s_OS"]                       = (string)settings_xml.Element("General").Element("s_OS")                             ?? String.Empty; 
            
            
            
            /*
             * server  */
            Session["s_Port"]                     = (string)settings_xml.Element("Server_Time_outs").Element("s_Port")                  ?? String.Empty; 
            // The Server_Time_outs section also supplies s_AlternateLocation, which strArrayEnviro
            // reads from settings.xml on its own and passes to the web service.
            Session["s_CPU_Affinity"]             = (string)settings_xml.Element("Server_Time_outs").Element("s_CPU_Affinity")          ?? String.Empty; 
            Session["s_Process_Priority"]         = (string)settings_xml.Element("Server_Time_outs").Element("s_Process_Priority")      ?? String.Empty;
            Session["s_SiteName"]                 = (string)settings_xml.Element("Server_Time_outs").Element("s_SiteName")              ?? String.Empty;
            Session["s_SitePath"]                 = (string)settings_xml.Element("Server_Time_outs").Element("s_SitePath")              ?? String.Empty;
            Session["s_MaxDocSize"]               = (string)settings_xml.Element("Server_Time_outs").Element("s_MaxDocSize")            ?? String.Empty;
            
            
            // The same element is read again in strArrayEnviro as pageAlternateLocation and sent
            // as row 27 of the environment array.
            Session["s_AlternateLocation"]        = (string)settings_xml.Element("Server_Time_outs").Element("s_AlternateLocation")     ?? String.Empty;
            
            
            // strArrayEnviro compares this value with today's compact date string and overwrites
            // it in settings.xml after a successful web service call. It therefore records the day
            // of the last completed sync.
            Session["s_PortalSyncDir"]            = (string)settings_xml.Element("Server").Element("s_PortalSyncDir")                    ?? String.Empty;
            // This key defaults to "0" rather than an empty string, so callers can parse it
            // without a special case for absence.
            Session["s_ExpressionFilter"]         = (string)settings_xml.Element("Server").Element("s_ExpressionFilter")                 ?? "0";
            // A missing s_PortalStatus counts as "1", which lets requests through the check in
            // Application_AcquireRequestState.
            Session["s_PortalStatus"]             = (string)settings_xml.Element("Server").Element("s_PortalStatus")                     ?? "1";
            // Like the other leaf reads, a missing element gives an empty string, never null.
            Session["s_SupremeUserId"]            = (string)settings_xml.Element("Server").Element("s_SupremeUserId")                    ?? String.Empty;
            
            
            
            
            /*
             * Page header*/ 
            Session["s_TitleOption"]              = (string)settings_xml.Element("Page_Header").Element("s_TitleOption")                ?? String.Empty;
            // The four title lines and their font settings are copied as raw strings; no
            // validation or conversion is done here.
            Session["s_TitleText1"]               = (string)settings_xml.Element("Page_Header").Element("s_TitleText1")                 ?? String.Empty;
            Session["s_TitleText2"]               = (string)settings_xml.Element("Page_Header").Element("s_TitleText2")                 ?? String.Empty;
            Session["s_TitleText3"]               = (string)settings_xml.Element("Page_Header").Element("s_TitleText3")                 ?? String.Empty;
            Session["s_TitleText4"]               = (string)settings_xml.Element("Page_Header").Element("s_TitleText4")                 ?? String.Empty;
            Session["s_TitleTextFont"]            = (string)settings_xml.Element("Page_Header").Element("s_TitleTextFont")              ?? String.Empty;
            Session["s_TitleTextFontSize"]        = (string)settings_xml.Element("Page_Header").Element("s_TitleTextFontSize")          ?? String.Empty;
            Session["s_TitleTextColor"]           = (string)settings_xml.Element("Page_Header").Element("s_TitleTextColor")             ?? String.Empty;
            Session["s_TitleTextBackColor"]       = (string)settings_xml.Element("Page_Header").Element("s_TitleTextBackColor")         ?? String.Empty;
            
            // This is the only key set to a bool rather than a string, so ToString on it gives
            // "True".
            Session["s_UpDown"]                            = true;
            // Constant defaults. These are not read from settings.xml, so editing the file doesn't
            // change them.
            Session["s_StaticRefreshOption"]               = "0";
            Session["s_UserTimeout"]                       = "1";
            Session["s_Status"]                            = "0";
            // This placeholder value "0" is what get_slider_files and get_urgent_messages see
            // during this method. The real value is written only after strArrayEnviro runs at the
            // end.
            Session["s_TestBlock"]                         = "0";
            // get_strOr passes this value to get_checksegment as strVer, so its first character
            // leads every check segment. strArrayEnviro also compares its first character with the
            // first character of the license table string.
            Session["s_ReceivingUserSignature"]            = "C";
            // Because this is set to "0" just above the switch, the switch takes case "0": Trial,
            // edition "T", file scope "OK". The same value makes get_site_folders apply the trial
            // folder caps and skip categories and urgent messages.
            Session["s_SiteStatus"]                        = "0";
            Session["s_LabelSystem"]                       = "OK";
            // The product name is concatenated into s_LabelSite below, giving labels such as
            // "CarrierSite Trial".
            Session["s_ProductName"]                       = "CarrierSite";
            
            
            //set up status
            switch (Session["s_SiteStatus"].ToString()) {
                // Trial is the only numbered case whose file scope is "OK"; cases 1 to 4 all use
                // "PR".
                case "0":
                    Session["s_LabelSite"]                 = Session["s_ProductName"].ToString() + " Trial";
                    Session["s_EditionCode"]               = "T";
                    Session["s_FileScope"]                 = "OK";
                    break;
                // Each remaining case pairs a label suffix with a one-letter edition code.
                // get_strOr takes the first character of that code as the edition letter in the
                // checksum comparison.
                case "1":
                    Session["s_LabelSite"]                 = Session["s_ProductName"].ToString() + " Basic";
                    Session["s_EditionCode"]               = "B";
                    Session["s_FileScope"]                 = "PR";
                    break;
                case "2":
                    Session["s_LabelSite"]                 = Session["s_ProductName"].ToString() + " Standard";
                    Session["s_EditionCode"]               = "S";
                    Session["s_FileScope"]                 = "PR";
                    break;
                case "3":
                    Session["s_LabelSite"]                 = Session["s_ProductName"].ToString() + " Professional";
                    Session["s_EditionCode"]               = "P";
                    Session["s_FileScope"]                 = "PR";
                    break;
                case "4":
                    Session["s_LabelSite"]                 = Session["s_ProductName"].ToString() + " Enterprise";
                    Session["s_EditionCode"]               = "E";
                    Session["s_FileScope"]                 = "PR";
                    break;
                // The default branch sets only s_FileScope, which leaves s_LabelSite and
                // s_EditionCode unset. get_strOr calls ToString on s_EditionCode.
                default:
                    Session["s_FileScope"]                 = "OK"; 
                    break;
            }


            /*
             * Time/date */
            Session["s_MaxSyncLimit"] = "0";
            // Default style sheet name, used for every session.
            Session["s_BackGroundStyle"]                   = "StyleSheetA";
            /*
             * Free space */
            Session["s_FreeSpace"]                         = string.Empty;

            /*
             * Busy state/NumberOfBadReads*/
            Session["s_TransactionId"]                     = string.Empty;
            // The busy-state flag starts at "0" for each new session.
            Session["s_SystemState"]                       = "0";

            // These keys are pre-set to empty strings so later ToString calls on them return ""
            // instead of failing on a missing key.
            Session["s_IntraNetIP"]                        = string.Empty;
            Session["s_WebAddress"]                        = string.Empty;
            Session["s_Locked"]                            = string.Empty;
            Session["s_CheckSum"]                          = string.Empty;
            // s_Field01 through s_Field28 are twenty-eight generic slots, all cleared to empty
            // strings at session start.
            Session["s_Field01"]                           = string.Empty;
            Session["s_Field02"]                           = string.Empty;
            Session["s_Field03"]                           = string.Empty;
            Session["s_Field04"]                           = string.Empty;
            Session["s_Field05"]                           = string.Empty;
            Session["s_Field06"]                           = string.Empty;
            Session["s_Field07"]                           = string.Empty;
            Session["s_Field08"]                           = string.Empty;
            Session["s_Field09"]                           = string.Empty;
            Session["s_Field10"]                           = string.Empty;
            Session["s_Field11"]                           = string.Empty;
            Session["s_Field12"]                           = string.Empty;
            Session["s_Field13"]                           = string.Empty;
            Session["s_Field14"]                           = string.Empty;
            Session["s_Field15"]                           = string.Empty;
            Session["s_Field16"]                           = string.Empty;
            Session["s_Field17"]                           = string.Empty;
            Session["s_Field18"]                           = string.Empty;
            Session["s_Field19"]                           = string.Empty;
            Session["s_Field20"]                           = string.Empty;
            Session["s_Field21"]                           = string.Empty;
            Session["s_Field22"]                           = string.Empty;
            Session["s_Field23"]                           = string.Empty;
            Session["s_Field24"]                           = string.Empty;
            Session["s_Field25"]                           = string.Empty;
            Session["s_Field26"]                           = string.Empty;
            Session["s_Field27"]                           = string.Empty;
            Session["s_Field28"]                           = string.Empty;
            // The alert state starts at "0"; the remaining keys start empty.
            Session["s_AlertState"]                        = "0";
            Session["s_Banner"]                            = string.Empty;
            // s_Slider is cleared here and then overwritten by get_slider_files during
            // get_site_folders, just below.
            Session["s_Slider"]                            = string.Empty;
            Session["s_SliderText"]                        = string.Empty;
            Session["s_Info"]                              = string.Empty;
            // s_LabelLicense stays empty unless strArrayEnviro finds a license code, detects a
            // file error, or gets a new label back from the web service.
            Session["s_LabelLicense"]                      = string.Empty;

            // This must run after s_SiteStatus and s_TestBlock exist, because the folder readers
            // call ToString on both.
            get_site_folders();

            /*
             * Broadcast urgent messages */
            Session["t_Temp"]                              = string.Empty;
            // t_Temp and t_Variables start empty for each session.
            Session["t_Variables"]                         = string.Empty;

            // The path is the folder of the physical file for the request that opened the session.
            // A first request for a page in the site root gives the root folder; one for a page in
            // a subfolder gives that subfolder. get_site_folders uses the same base.
            Session["t_ProjectPath"]                       = System.IO.Path.GetDirectoryName(Context.Request.PhysicalPath);


            // strArrayEnviro returns ten strings. Slots 0 to 4 are one-character check results,
            // and slots 5 to 9 hold scope values.
            string[] test = strArrayEnviro();
            // The ten slots are joined and the first six characters kept: the five check codes
            // plus the first character that follows them. If all checks pass and slot 5 is "0",
            // the result is "000000". If slot 5 is empty, the sixth character comes from slot 6.
            Session["s_TestBlock"]                         = String.Join(string.Empty, test).Substring(0,6);


        }


        /// <summary>
        /// Reads the meta data, the slider images and the site folders into Session variables.
        /// </summary>
        private void get_site_folders() {
            // Meta text files and slider images are loaded first. They write their own Session
            // keys and do not depend on the folder counts computed below.
            get_meta_files();
            get_slider_files();

            // Folders are resolved relative to the requested page's directory, not the application
            // root. get_meta_files, by contrast, uses Server.MapPath("~/...").
            string sitePath = System.IO.Path.GetDirectoryName(Context.Request.PhysicalPath);
            // Every subfolder of images\menu gets a numbered key s_MenuFolder1, s_MenuFolder2 and
            // so on, in the order GetDirectories returns them; without the folder the count is 0.
            System.IO.DirectoryInfo menuFolder = new System.IO.DirectoryInfo(sitePath + @"\images\menu");
            // folderCount is reused for the gallery and document blocks, which reset it before
            // counting.
            int folderCount = 0;

            // With no images\menu folder, the count stays 0 and no s_MenuFolderN keys are written.
            if (menuFolder.Exists) {
                foreach (System.IO.DirectoryInfo subFolder in menuFolder.GetDirectories()) {
                    folderCount++;
                    // Keys are numbered from 1 in the order GetDirectories returns the folders.
                    Session["s_MenuFolder" + folderCount.ToString()] = subFolder.Name;
                }
                // In the trial edition ("0") the reported count is capped at 2 even though a key
                // was written for every folder. With five subfolders, s_MenuFolder1 to
                // s_MenuFolder5 exist but s_MenuFolders is "2".
                if (Session["s_SiteStatus"].ToString() == "0" && folderCount > 2) {
                    folderCount = 2;
                }
            }
            // The count is stored as a string; readers parse it back.
            Session["s_MenuFolders"] = folderCount.ToString();


            // Gallery
            Session["s_GalleryFound"] = string.Empty;
            // There is no Exists test here. If images\gallery is missing, GetDirectories throws
            // DirectoryNotFoundException, which the catch swallows. s_GalleryFound then stays
            // empty and s_GalleryFolders is not written at all.
            try {
                System.IO.DirectoryInfo galleryFolder = new System.IO.DirectoryInfo(sitePath + @"\images\gallery");
                folderCount = 0;
                if (galleryFolder != null) {
                    foreach (System.IO.DirectoryInfo subFolder in galleryFolder.GetDirectories()) {
                        folderCount++;
                        // Gallery keys follow the menu scheme: s_GalleryFolder1 upward.
                        Session["s_GalleryFolder" + folderCount.ToString()] = subFolder.Name;
                    }
                    // The trial edition caps the gallery count at 2, the same limit as the menu.
                    if (Session["s_SiteStatus"].ToString() == "0" && folderCount > 2) {
                        folderCount = 2;
                    }
                    // "1" means the gallery folder itself exists, even when it has no subfolders
                    // and the count is 0.
                    Session["s_GalleryFound"] = "1";
                }
                // This line is reached only when GetDirectories succeeded, so the count and the
                // found flag are always written together.
                Session["s_GalleryFolders"] = folderCount.ToString();
            } catch (System.IO.DirectoryNotFoundException) {
            }


            // Documents
            Session["s_DocumentsFound"] = string.Empty;
            // Same pattern as the gallery block. A missing documents folder leaves
            // s_DocumentsFound empty and s_DocumentFolders unset.
            try {
                System.IO.DirectoryInfo documentFolder = new System.IO.DirectoryInfo(sitePath + @"\documents");
                folderCount = 0;
                if (documentFolder != null) {
                    foreach (System.IO.DirectoryInfo subFolder in documentFolder.GetDirectories()) {
                        folderCount++;
                        Session["s_DocumentFolder" + folderCount.ToString()] = subFolder.Name;
                    }
                    // The trial edition caps documents at one folder, lower than the limit of two
                    // used for menu and gallery.
                    if (Session["s_SiteStatus"].ToString() == "0" && folderCount > 1) {
                        folderCount = 1;
                    }
                    // The folder exists, so the flag is set even when the count is 0.
                    Session["s_DocumentsFound"] = "1";
                }
                // Written only after a successful scan of the documents folder.
                Session["s_DocumentFolders"] = folderCount.ToString();
            } catch (System.IO.DirectoryNotFoundException) {
            }


            // Categories
            Session["s_CategoriesFound"] = string.Empty;
            // Categories are read only for statuses "2", "3" and "4". Contains comes from
            // System.Linq and compares the strings exactly.
            string[] categoryEditions = new string[] { "2", "3", "4" };
            if (categoryEditions.Contains(Session["s_SiteStatus"].ToString())) {
                try {
                    // The path ends with a backslash, and the item path below is built by
                    // appending the category name to the same prefix.
                    System.IO.DirectoryInfo categoryFolder = new System.IO.DirectoryInfo(sitePath + @"\images\categories\");
                    if (categoryFolder != null) {
                        int categoryCount = 0;
                        // This is a two-level scan: each category folder's subfolders are its
                        // items. For categories A (items x, y) and B (item z) the result is
                        // s_Category1_1=x, s_Category1_2=y, s_CategoryItems1=2, s_Category2_1=z,
                        // s_CategoryItems2=1, s_Categories=2.
                        foreach (System.IO.DirectoryInfo category in categoryFolder.GetDirectories()) {
                            categoryCount++;
                            System.IO.DirectoryInfo itemFolder = new System.IO.DirectoryInfo(sitePath + @"\images\categories\" + category.Name);
                            if (itemFolder != null) {
                                // The item counter restarts for each category, so item keys are
                                // numbered from 1 within each category.
                                folderCount = 0;
                                foreach (System.IO.DirectoryInfo item in itemFolder.GetDirectories()) {
                                    folderCount++;
                                    // The key combines the category index and the item index,
                                    // joined by an underscore.
                                    Session["s_Category" + categoryCount.ToString() + "_" + folderCount.ToString()] = item.Name;
                                }
                                // The per-category item count is stored even when it is 0.
                                Session["s_CategoryItems" + categoryCount.ToString()] = folderCount.ToString();
                            }
                            // Both keys are written inside the loop, so with no category
                            // subfolders neither s_Categories nor s_CategoriesFound="1" is set. No
                            // trial cap applies here.
                            Session["s_Categories"] = categoryCount.ToString();
                            Session["s_CategoriesFound"] = "1";
                        }
                    }
                } catch (System.IO.DirectoryNotFoundException) {
                }

                // Urgent messages are loaded for statuses "2" and "3" only. This block is nested
                // inside the "2"/"3"/"4" test, so status "4" and all others skip it.
                string[] messageEditions = new string[] { "2", "3" };
                if (messageEditions.Contains(Session["s_SiteStatus"].ToString())) {
                    // get_urgent_messages reads s_TestBlock, which is still "0" at this point in
                    // Session_Start.
                    get_urgent_messages();
                }
            }
        }


        /// <summary>
        /// Reads the images in the slider directory and update Session variables with the file paths.
        /// </summary>
        public void get_slider_files() {

            // The slider folder is resolved under the requested page's directory, like the site
            // folders.
            System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(Context.Request.PhysicalPath) + @"\images\slider");
            string slider_result = string.Empty;
            // During Session_Start this is the "0" set before strArrayEnviro runs, not the final
            // test block.
            string testBlock = Session["s_TestBlock"].ToString();

            // get_sorted_file_names gets the folder, the extensions without dots, and the test
            // block. Its result is read here only through element [0,0] and column 4 of rows 1
            // onward.
            _Globals globals = new _Globals();
            string[] strExtension = { "jpg", "png" };
            string[,] carrierfiles = globals.get_sorted_file_names(folder.ToString(), strExtension, testBlock);

            // Element [0,0] is parsed as an integer and reduced by one to give the last row index
            // to read. A value of "3" means rows 1 and 2. A non-numeric value makes int.Parse
            // throw.
            int carrierFileCount = int.Parse(carrierfiles[0, 0]) - 1;

            for (int icount = 1; icount <= carrierFileCount; icount++) {
                // Each entry is a two-digit index, then the text length, then the text. Entry 1
                // with text "a.jpg" gives "0105a.jpg". ToString("00") only pads to at least two
                // digits, so values of 100 or more produce three digits.
                slider_result = slider_result + icount.ToString("00") + carrierfiles[icount, 4].Length.ToString("00") + carrierfiles[icount, 4];
            }
            // The count follows "PR" without padding. With two files the value looks like "PR2" +
            // "0105a.jpg" + "0205b.png". With ten or more files the count takes two characters.
            Session["s_Slider"] = "PR" + carrierFileCount.ToString("0") + slider_result;

        }


        /// <summary>
        /// Read urgent messages in directory UrgentMessages. Returns list of delimited
        /// text files meeting the validity period.
        /// </summary>
        public void get_urgent_messages() {

            // The folder is images\UrgentMessages under the requested page's directory.
            System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(Context.Request.PhysicalPath) + @"\images\UrgentMessages");

            string urgent_result = string.Empty;
            // As with the slider, this is "0" during Session_Start.
            string testBlock = Session["s_TestBlock"].ToString();
            
            string fileText = string.Empty;
            string message = string.Empty;

            int messageCount=0;


            // Read the files
            _Globals globals   = new _Globals();

            string[] strExtension = { "txt" };

            // Only .txt files are requested. Column 3 of each row is treated as the text to parse.
            string[,] carrierfiles = globals.get_sorted_file_names(folder.ToString(), strExtension, testBlock);
            
            // Same row-count convention as get_slider_files: [0,0] minus one is the last row
            // index.
            int carrierFileCount = int.Parse(carrierfiles[0, 0]) - 1;

            int pos1           = 0;
            int pos2           = 0;

            string text        = string.Empty;


            int count;
            for (count=1; count<=carrierFileCount; count++) {
            
            // Surrounding whitespace is trimmed before the markers are searched, so leading blanks
            // don't shift pos1.
            fileText=carrierfiles[count,3].Trim();
            
            // pos1 is the first ^ and ends the message text. pos2 is the first "]):" and ends the
            // date. The expected shape is message^Y^M^D]):.
            pos1=fileText.IndexOf("^");
            // If "]):" is absent, pos2 is -1, pos2 - pos1 is negative, and the file is skipped.
            // Likewise a ^ at index 0 or a date of zero length is skipped.
            pos2=fileText.IndexOf("]):");
            // There should be one character before ^, otherwise ignore the file

            if ((pos1>0) && (pos2-pos1>1)) {
               
               // Remove the left and right brackets
               text = fileText.Substring(pos1+1, pos2-pos1-1);
               
               // Convert to a valid date format
               try{	
                    // The remaining ^ characters become "-", so "Y^M^D" is parsed as "Y-M-D" using
                    // the current culture. Text that can't be parsed throws, the empty catch
                    // swallows it, and the file is skipped.
                    DateTime d = Convert.ToDateTime(text.Replace("^","-"));
                    
                    // A message is included only once the current time is later than the parsed
                    // date. The date therefore marks when a message starts showing.
                    if (DateTime.Now>d) {
                     
                     // The message is everything before the first ^, which the pos1 > 0 test
                     // guarantees to be at least one character.
                     message                  = fileText.Substring(0, pos1);
                     
                     messageCount             = messageCount + 1;
                     // Each message is stored as a two-digit length followed by the text.
                     urgent_result            = urgent_result  + message.Length.ToString("00") + message;

                    }
                    

                }catch{
                }

            }
            }

            // The result is a two-digit count followed by the entries. Messages "Hi" and "Stop"
            // give "02" + "02Hi" + "04Stop" = "0202Hi04Stop". With none, it is "00".
            Session["s_UrgentMessages"] = messageCount.ToString("00") + urgent_result;

        }




        /// <summary>
        /// Appends an event, with its time and the visitor's IP, to settings_global/log.xml.
        /// </summary>
        /// <param name="strIP"></param>
        /// <param name="strEvent"></param>
        public void logo_sub(string strIP, string strEvent) {
            //I/O

            string eventText = strEvent;
            // Setting attempt to 11 ends the loop after a successful save. On failure attempt rises
            // by 2 per pass, so there are at most five attempts, at 1, 3, 5, 7 and 9.
            for (int attempt = 1; attempt <= 10; attempt++) {
                try {
                    // The whole log is loaded and saved again for each event, so the cost grows
                    // with the size of log.xml. A load or save failure, such as a locked file,
                    // counts as a failed attempt.
                    XElement log = XElement.Load(System.Web.HttpContext.Current.Server.MapPath("~/settings_global/log.xml"));
                    // The entry text is the time to seven fractional-second digits, the IP and the
                    // event text, separated by "|". A "|" inside the IP or event text makes the
                    // fields ambiguous to readers.
                    XElement logEvent = new XElement("Event", (new XText(System.DateTime.Now.ToString("yyyyMMddHHmmssfffffff") + "|" + strIP + "|" + eventText)));
                    log.Add(logEvent);
                    log.Save(System.Web.HttpContext.Current.Server.MapPath("~/settings_global/log.xml"));

                    // The loop's own increment then moves attempt to 12, which exceeds 10 and ends
                    // the loop.
                    attempt = 11;
                } catch (Exception) {
                    // Together with the loop increment this advances attempt by two per failure.
                    attempt = attempt + 1;
                    // The suffix is rebuilt from strEvent each time, so it doesn't accumulate.
                    // After the first failure the text ends in " (a:2", after the second in "
                    // (a:4".
                    eventText = strEvent + " (a:" + attempt.ToString();
                }
            }
        }


        /// <summary>
        /// Counts a hit on a key of a group element in settings_global/settings_sub.xml.
        /// </summary>
        /// <param name="strElement1"></param>
        /// <param name="strElement2"></param>
        public void stati_sub(string strElement1, string strElement2) {
            //I/O
            // Both names are lower-cased and stripped of "[s]" before they are used as element
            // names, so counts for "Page[s]" and "page" land in the same element.
            string group        = strElement1.ToLower().Replace("[s]", String.Empty);

            // The key text gets the same lower-casing and "[s]" removal as the group name.
            string keyText      = strElement2.ToLower().Replace("[s]", String.Empty);
            
            // SplitStringByString always returns at least one part, so keyParts[0] exists even
            // when there is no "|".
            string[] keyParts   = SplitStringByString(keyText, "|");
            int partCount       = keyParts.Length;

            // The key keeps at most the first four parts: "a|b|c|d|e" becomes "a|b|c|d", and a
            // single part "a" stays "a" because the loop doesn't run.
            string key          = keyParts[0];
            // The upper bound is 3 appended parts or the number of parts after the first,
            // whichever is smaller.
            for (int part = 1; part <= Math.Min(3, partCount - 1); part++) {
                key             = key + "|" + keyParts[part];
            }


            // This uses the same retry pattern as logging: at most five attempts, and attempt = 11
            // ends the loop after a successful save.
            for (int attempt = 1; attempt <= 10; attempt++) {
                try {
                    // settings_sub.xml is loaded and saved in full for every hit, just as log.xml
                    // is in logo_sub.
                    XElement statistics = XElement.Load(System.Web.HttpContext.Current.Server.MapPath("~/settings_global/settings_sub.xml"));

                    // The group element must already exist in settings_sub.xml; if it is missing,
                    // the access throws and counts as a failed attempt.
                    if (statistics.Element(group).Element(key) != null) {
                        // The stored value must be an integer. If it isn't, int.Parse throws, the
                        // attempt counts as failed, and the counter is not changed.
                        int count = int.Parse(statistics.Element(group).Element(key).Value) + 1;
                        statistics.Element(group).SetElementValue(key, count.ToString());
                    } else {
                        // SetElementValue creates the key element under the group with the value
                        // "1" on the first hit.
                        statistics.Element(group).SetElementValue(key, "1");
                    }
                    statistics.Save(System.Web.HttpContext.Current.Server.MapPath("~/settings_global/settings_sub.xml"));
                    // Same exit as logo_sub: 11 plus the loop increment ends the loop.
                    attempt = 11;
                } catch (Exception) {
                    // On failure the file is reloaded on the next pass, so a partial update from
                    // the failed pass is never saved.
                    attempt = attempt + 1;
                }
            }
        }
            

        /// <summary>
        /// Splits a string at each occurrence of a separator string.
        /// </summary>
        /// <param name="strToSplit"></param>
        /// <param name="strSplitter"></param>
        /// <returns></returns>
        public string[] SplitStringByString(string strToSplit, string strSplitter) {
            // Thin public wrapper; all the work is in SplitAtSeparator.
            return SplitAtSeparator(strToSplit, strSplitter);
        }


        /// <summary>
        /// Splits strToSplit at each occurrence of strSplitter, keeping empty parts.
        /// </summary>
        /// <param name="strToSplit"></param>
        /// <param name="strSplitter"></param>
        /// <returns></returns>
        private string[] SplitAtSeparator(string strToSplit, string strSplitter) {
            // matchCount counts separator hits, and searchFrom is where the next IndexOf starts.
            int matchCount = 0;
            int searchFrom = 0;

            // A non-empty separator can match at most once per character, so Length + 1 slots are
            // enough to record every position.
            int[] matchPositions = new int[strToSplit.Length + 1];
            // Empty input skips the loop entirely and ends up returning one empty part.
            while (searchFrom < strToSplit.Length) {
                int match = strToSplit.IndexOf(strSplitter, searchFrom);
                if (match != -1) {
                    // Positions are recorded in ascending order, which the substring arithmetic
                    // below relies on.
                    matchPositions[matchCount++] = match;
                    searchFrom = match + strSplitter.Length;
                } else {
                    // No further match: jumping to the end stops the loop.
                    searchFrom = strToSplit.Length;
                }

            }

            // n separators give n + 1 parts, including empty ones between adjacent separators.
            string[] parts = new string[matchCount + 1];
            //Copy matches into array.
            if (matchCount == 0) {
                // With no separator, the single part is the whole input.
                parts[0] = strToSplit;

            } else {
                // matchCount now indexes the last recorded match rather than counting matches.
                matchCount = matchCount - 1;
                // The first part is the text before the first separator; it is empty if the input
                // starts with one.
                parts[0] = strToSplit.Substring(0, matchPositions[0]);
                for (int i = 0; i < matchCount; i++) {
                    // Each middle part lies between one separator's end and the next one's start.
                    // For "a||b" split on "|", positions are 1 and 2, so this yields Substring(2,
                    // 0) = "".
                    parts[i + 1] = strToSplit.Substring((matchPositions[i] + strSplitter.Length), (matchPositions[i + 1] - matchPositions[i] - strSplitter.Length));
                }
                // The last part is everything after the final separator; it is empty if the input
                // ends with one. "a||b" gives "a", "", "b".
                parts[matchCount + 1] = strToSplit.Substring(matchPositions[matchCount] + strSplitter.Length);
            }
            return parts;
        }


        /// <summary>
        /// Returns the text of a file of the site between its start and stop markers.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string get_html_text_func(string fileName) {
            // fileName is a virtual path, mapped with Server.MapPath against the running request.
            FileInfo file = new FileInfo(System.Web.HttpContext.Current.Server.MapPath(fileName));
            string text = string.Empty;

            // A missing file returns an empty string.
            if (file.Exists) {
                string target = file.ToString();
                string startMarker = "<!--start-->";
                string stopMarker = "<!--stop-->";

                int start = 0, stop = 0;

                // The whole file is read into memory before searching.
                StreamReader reader = new StreamReader(target);
                string content = reader.ReadToEnd();
                reader.Close();

                // The markers are found case-insensitively; start then moves to the ">" that
                // closes "<!--start-->", so the text returned begins just after the marker.
                start = content.ToLower().IndexOf(startMarker);

                if (start >= 0) {
                    // The search moves to the ">" that closes the start marker; "<!--start-->" has
                    // no other ">".
                    start = content.IndexOf(">", start);
                    // The stop marker is searched only after the start marker, also
                    // case-insensitively.
                    stop = content.ToLower().IndexOf(stopMarker, start);

                    // Without a stop marker, the text runs to the end of the file.
                    if (stop < 0) {
                        stop = content.Length;
                    }

                    // For "x<!--start-->AB<!--stop-->", start ends at the ">" at index 12 and stop
                    // is 15, so Substring(13, 2) returns "AB".
                    text = content.Substring(start + 1, stop - start - 1);
                }

            }

            // Empty when the file is missing or has no start marker.
            return text;

        }


        /// <summary>
        /// select_user_active_other_level()
        /// </summary>
        /// <param name="strUserId"></param>
        /// <param name="strOther"></param>
        /// <returns></returns>
        public string[,] select_user_active_other_level(string strUserId, string strOther) {
            //DB

            string strReturnStatus = "0";
            // Row 0 carries the outcome: column 0 holds a code from "0" to "6" and column 1 a
            // short text. Rows 1 onward hold one record each.
            string strProcedureStatus = string.Empty;

            // Define the output parameters
            VistaDBParameter returnValue  = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Both output parameters are added after the inputs. returnStatus holds one character
            // and returnValue up to 256.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction         = System.Data.ParameterDirection.Output;
            returnStatus.Direction        = System.Data.ParameterDirection.Output;


            // The array starts with just row 0. Columns 1 to 6 hold record fields and column 0 of
            // data rows is unused.
            int intResizeArray = 0;
            string[,] strResizeArray;
            strResizeArray = new string[intResizeArray + 1, 7];



            // The stored procedure name is the same as the value sent in @strSPControl.
            string myProc = "select_user_active_other_level";

            // The connection string must be configured under the name vdbConnectionString.
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;

            VistaDBConnection con = new VistaDBConnection(connectionString);
            VistaDBCommand cmd = new VistaDBCommand(myProc, con);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue("@strSPControl", "select_user_active_other_level");
            cmd.Parameters.AddWithValue("@strUserG1", string.Empty);
            // The user id goes in @strUserG2; G1 and G3 are sent empty.
            cmd.Parameters.AddWithValue("@strUserG2", strUserId);
            cmd.Parameters.AddWithValue("@strUserG3", string.Empty);


            // Add the output parameters onto the commands
            cmd.Parameters.Add(returnValue);
            cmd.Parameters.Add(returnStatus);


            // Connection and reader are opened per call; nothing is shared between calls.
            con.Open();
            VistaDBDataReader dr = cmd.ExecuteReader();

            while (dr.Read()) {

                // intResizeArray is both the row count and the index of the row being filled.
                intResizeArray = intResizeArray + 1;

                // The array grows by one row per record. The column count stays 7, so the flat
                // copy in ReDim2dim keeps every existing cell at the same row and column.
                ReDim2dim(ref strResizeArray, intResizeArray + 1, 7);

                // Fields are read by column name, so column order in the procedure's result
                // doesn't matter.
                strResizeArray[intResizeArray, 1] = dr.GetString(dr.GetOrdinal("iUserID"));
                strResizeArray[intResizeArray, 2] = dr.GetString(dr.GetOrdinal("sEmail"));
                strResizeArray[intResizeArray, 3] = dr.GetString(dr.GetOrdinal("sUsername"));

                strResizeArray[intResizeArray, 4] = dr.GetString(dr.GetOrdinal("sEntityType"));

                strResizeArray[intResizeArray, 5] = dr.GetString(dr.GetOrdinal("sActive"));
                strResizeArray[intResizeArray, 6] = dr.GetString(dr.GetOrdinal("sMyLevel"));


            }

            // Output parameter values are read only after the reader is closed, which is when
            // ADO.NET providers normally fill them in.
            dr.Close();
            con.Close();


            // A procedure status other than "0" skips the row checks and reports code "6".
            if (returnStatus.Value.ToString() == "0") {
                switch (intResizeArray) {
                    // Zero rows is reported as "1".
                    case 0:
                        strReturnStatus = "1";
                        strProcedureStatus = "unknown error";
                        break;
                    // Exactly one row is checked further; more than one row is reported as "5".
                    case 1:

                        // Entity type must equal strOther exactly; otherwise the code is "3".
                        if (strResizeArray[intResizeArray, 4]== strOther) {                    
                            // sActive "0" gives "0", "1" and "3" give "4", and "2" gives "2". Any
                            // other value matches no case, leaving the initial "0" with an empty
                            // text.
                            switch (strResizeArray[intResizeArray, 5]) {
                                case "0":
                                    strReturnStatus = "0";
                                    strProcedureStatus = string.Empty;
                                    break;

                                case "1":
                                    strReturnStatus = "4";
                                    strProcedureStatus = "inactive user";
                                    break;

                                case "2":
                                    strReturnStatus = "2";
                                    strProcedureStatus = "admin user";
                                    break;

                                case "3":
                                    strReturnStatus = "4";
                                    strProcedureStatus = "inactive user";
                                    break;
                            }
                        } else {
                            strReturnStatus = "3";
                            strProcedureStatus = "/inactive/admin/forbidden user";
                        }

                        break;
                    default:
                        strReturnStatus = "5";
                        strProcedureStatus = "unknown error";
                        break;

                }
            } else {
                // The procedure's own message is kept and tagged " [level error]".
                strReturnStatus = "6";
                strProcedureStatus = returnValue.Value.ToString() + " [level error]";
            }


            // Select result to IP, strReturnStatus based on the strProcedureStatus
            strResizeArray[0, 0] = strReturnStatus;
            // Row 0 is written last, after any resizing, so the status survives the array copies.
            strResizeArray[0, 1] = strProcedureStatus;



            return strResizeArray;




        }

        /// <summary>
        /// select_user_record()
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public string[,] select_user_record(string[] strData) {
            //DB

            string strReturnStatus = "0";
            // Returns the same layout as select_user_active_other_level, with 14 columns: row 0
            // holds the status and row 1 the record.
            string strProcedureStatus = string.Empty;

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            int intResizeArray = 0;
            string[,] strResizeArray;
            // Columns 1 to 13 are filled per record and column 0 of data rows is unused.
            strResizeArray = new string[intResizeArray + 1, 14];

            string myProc = "select_user_record";

            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;

            VistaDBConnection con = new VistaDBConnection(connectionString);
            VistaDBCommand cmd = new VistaDBCommand(myProc, con);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue("@strSPControl", "select_user_record");
            cmd.Parameters.AddWithValue("@strUserG1", string.Empty);
            // Only strData[1] is used, as the user id; the other elements are ignored.
            cmd.Parameters.AddWithValue("@strUserG2", strData[1]);
            cmd.Parameters.AddWithValue("@strUserG3", string.Empty);


            // Add the output parameters onto the command
            cmd.Parameters.Add(returnValue);
            cmd.Parameters.Add(returnStatus);


            con.Open();
            VistaDBDataReader dr = cmd.ExecuteReader();

            while (dr.Read()) {

                intResizeArray = intResizeArray + 1;

                // Growing rows with a fixed column count keeps earlier cells in place, as in the
                // other readers.
                ReDim2dim(ref strResizeArray, intResizeArray + 1, 14);

                strResizeArray[intResizeArray, 1]          = dr.GetString(dr.GetOrdinal("iUserID"));
                strResizeArray[intResizeArray, 2]          = dr.GetString(dr.GetOrdinal("sEmail"));
                strResizeArray[intResizeArray, 3]          = dr.GetString(dr.GetOrdinal("sFullName"));
                strResizeArray[intResizeArray, 4]          = dr.GetString(dr.GetOrdinal("sAddress"));
                // A NULL sPassword becomes an empty string. The other string columns are read
                // without a NULL check.
                if (!dr.IsDBNull(dr.GetOrdinal("sPassword"))) {
                    strResizeArray[intResizeArray, 5]      = dr.GetString(dr.GetOrdinal("sPassword"));
                } else {
                    strResizeArray[intResizeArray, 5]      = "";
                }
                strResizeArray[intResizeArray, 6]          = dr.GetString(dr.GetOrdinal("iEntityTypeID"));
                strResizeArray[intResizeArray, 7]          = dr.GetString(dr.GetOrdinal("sUserName"));
                // Integer and date columns are turned into strings. Dates use the current
                // culture's format.
                strResizeArray[intResizeArray, 8]          = dr.GetInt32(dr.GetOrdinal("iLocalID")).ToString();
                strResizeArray[intResizeArray, 9]          = dr.GetString(dr.GetOrdinal("sAccountInfo"));
                strResizeArray[intResizeArray, 10]         = dr.GetDateTime(dr.GetOrdinal("tDateCreated")).ToString();
                strResizeArray[intResizeArray, 11]         = dr.GetString(dr.GetOrdinal("sActive"));
                strResizeArray[intResizeArray, 12]         = dr.GetDateTime(dr.GetOrdinal("tDateModified")).ToString();
                strResizeArray[intResizeArray, 13]         = dr.GetInt32(dr.GetOrdinal("iGroupID")).ToString();
            }

            dr.Close();
            con.Close();


            // The mapping is the same as the level check without the entity and active tests: zero
            // rows gives "1", one row gives "0", several give "5", and a procedure error gives
            // "6".
            if (returnStatus.Value.ToString() == "0") {
                switch (intResizeArray) {
                    case 0:
                        strReturnStatus = "1";
                        strProcedureStatus = "unknown error";
                        break;
                    case 1:
                        strReturnStatus = "0";
                        strProcedureStatus = string.Empty;
                        break;
                    default:
                        strReturnStatus = "5";
                        strProcedureStatus = "unknown error";
                        break;

                }
            } else {
                strReturnStatus = "6";
                // The procedure's message is tagged " [procedure error]".
                strProcedureStatus = returnValue.Value.ToString() + " [procedure error]";
            }


            // Select result to IP, strReturnStatus
            strResizeArray[0, 0]    = strReturnStatus;
            // The row-0 status is written after all resizing.
            strResizeArray[0, 1]    = strProcedureStatus;

            return strResizeArray;
        }


        /// <summary>
        /// insert_user()
        /// </summary>
        /// <param name="stringUserData"></param>
        /// <returns></returns>
        public string[] insert_user(string[] stringUserData) {
            //DB

            string[] objRet = new string[2];

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Returns two strings: [0] is the procedure's status character and [1] its message.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            // The Users procedure serves several operations; @strSPControl tells it which one to
            // run.
            string myProc = "Users";
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;


            // Insert row
            VistaDBConnection conIns = new VistaDBConnection(connectionString);
            VistaDBCommand cmdIns = new VistaDBCommand(myProc, conIns);
            cmdIns.CommandType = CommandType.StoredProcedure;

            cmdIns.Parameters.AddWithValue("@strSPControl", "insert_user");
            // Fields come from stringUserData[1] to [9]; element 0 is not sent. Fewer than ten
            // elements throws IndexOutOfRangeException before the connection opens.
            cmdIns.Parameters.AddWithValue("@strUsername", stringUserData[1]);
            cmdIns.Parameters.AddWithValue("@strEmail", stringUserData[2]);
            cmdIns.Parameters.AddWithValue("@strFullname", stringUserData[3]);
            cmdIns.Parameters.AddWithValue("@strAddress", stringUserData[4]);
            cmdIns.Parameters.AddWithValue("@strLocalID", stringUserData[5]);
            cmdIns.Parameters.AddWithValue("@strAccountInfo", stringUserData[6]);
            cmdIns.Parameters.AddWithValue("@strGroupID", stringUserData[7]);
            cmdIns.Parameters.AddWithValue("@strActive", stringUserData[8]);
            cmdIns.Parameters.AddWithValue("@strWhere", stringUserData[9]);  // Not encrypted

            // Add the output parameters onto the command
            cmdIns.Parameters.Add(returnValue);
            cmdIns.Parameters.Add(returnStatus);

            conIns.Open();
            // ExecuteNonQuery: no rows are read, only the output parameters.
            cmdIns.ExecuteNonQuery();
            conIns.Close();


            // The status and message are passed back unchanged, with none of the row-count mapping
            // the select methods apply.
            objRet[0] = returnStatus.Value.ToString();
            objRet[1] = returnValue.Value.ToString();

            return objRet;


        }

        /// <summary>
        /// update_user()
        /// </summary>
        /// <param name="stringUserData"></param>
        /// <returns></returns>
        public string[] update_user(string[] stringUserData) {
            //DB

            string[] objRet = new string[2];

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Same shape and return as insert_user.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            string myProc = "Users";
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;


            VistaDBConnection conIns = new VistaDBConnection(connectionString);
            VistaDBCommand cmdIns = new VistaDBCommand(myProc, conIns);
            cmdIns.CommandType = CommandType.StoredProcedure;

            // The parameter layout is identical to insert_user; only the @strSPControl value
            // differs.
            cmdIns.Parameters.AddWithValue("@strSPControl", "update_user");
            cmdIns.Parameters.AddWithValue("@strUsername", stringUserData[1]);
            cmdIns.Parameters.AddWithValue("@strEmail", stringUserData[2]);
            cmdIns.Parameters.AddWithValue("@strFullname", stringUserData[3]);
            cmdIns.Parameters.AddWithValue("@strAddress", stringUserData[4]);
            cmdIns.Parameters.AddWithValue("@strLocalID", stringUserData[5]);
            cmdIns.Parameters.AddWithValue("@strAccountInfo", stringUserData[6]);
            cmdIns.Parameters.AddWithValue("@strGroupID", stringUserData[7]);
            cmdIns.Parameters.AddWithValue("@strActive", stringUserData[8]);
            cmdIns.Parameters.AddWithValue("@strWhere", stringUserData[9]);  // Not encrypted

            // Add the output parameters onto the command
            cmdIns.Parameters.Add(returnValue);
            cmdIns.Parameters.Add(returnStatus);

            conIns.Open();
            cmdIns.ExecuteNonQuery();
            conIns.Close();


            objRet[0] = returnStatus.Value.ToString();
            objRet[1] = returnValue.Value.ToString();

            return objRet;


        }

        /// <summary>
        /// delete_user()
        /// </summary>
        /// <param name="stringUserData"></param>
        /// <returns></returns>
        public string[] delete_user(string[] stringUserData) {
            //DB

            string[] objRet = new string[2];

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Same shape and return as insert_user.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            string myProc = "Users";
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;


            VistaDBConnection conIns = new VistaDBConnection(connectionString);
            VistaDBCommand cmdIns = new VistaDBCommand(myProc, conIns);
            cmdIns.CommandType = CommandType.StoredProcedure;

            // Sends every field, like insert_user; the procedure decides which fields it uses for
            // the delete.
            cmdIns.Parameters.AddWithValue("@strSPControl", "delete_user");
            cmdIns.Parameters.AddWithValue("@strUsername", stringUserData[1]);
            cmdIns.Parameters.AddWithValue("@strEmail", stringUserData[2]);
            cmdIns.Parameters.AddWithValue("@strFullname", stringUserData[3]);
            cmdIns.Parameters.AddWithValue("@strAddress", stringUserData[4]);
            cmdIns.Parameters.AddWithValue("@strLocalID", stringUserData[5]);
            cmdIns.Parameters.AddWithValue("@strAccountInfo", stringUserData[6]);
            cmdIns.Parameters.AddWithValue("@strGroupID", stringUserData[7]);
            cmdIns.Parameters.AddWithValue("@strActive", stringUserData[8]);
            cmdIns.Parameters.AddWithValue("@strWhere", stringUserData[9]);  // Not encrypted

            // Add the output parameters onto the command
            cmdIns.Parameters.Add(returnValue);
            cmdIns.Parameters.Add(returnStatus);

            conIns.Open();
            cmdIns.ExecuteNonQuery();
            conIns.Close();


            objRet[0] = returnStatus.Value.ToString();
            objRet[1] = returnValue.Value.ToString();

            return objRet;


        }


        
        /// <summary>
        /// update_other_user()
        /// </summary>
        /// <param name="stringUserData"></param>
        /// <returns></returns>
        public string[] update_other_user(string[] stringUserData) {
            //DB

            string[] objRet = new string[2];

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Same shape and return as insert_user.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            string myProc = "Users";
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;


            VistaDBConnection conIns = new VistaDBConnection(connectionString);
            VistaDBCommand cmdIns = new VistaDBCommand(myProc, conIns);
            cmdIns.CommandType = CommandType.StoredProcedure;

            // Identical parameters to update_user apart from the control value.
            cmdIns.Parameters.AddWithValue("@strSPControl", "update_other_user");
            cmdIns.Parameters.AddWithValue("@strUsername", stringUserData[1]);
            cmdIns.Parameters.AddWithValue("@strEmail", stringUserData[2]);
            cmdIns.Parameters.AddWithValue("@strFullname", stringUserData[3]);
            cmdIns.Parameters.AddWithValue("@strAddress", stringUserData[4]);
            cmdIns.Parameters.AddWithValue("@strLocalID", stringUserData[5]);
            cmdIns.Parameters.AddWithValue("@strAccountInfo", stringUserData[6]);
            cmdIns.Parameters.AddWithValue("@strGroupID", stringUserData[7]);
            cmdIns.Parameters.AddWithValue("@strActive", stringUserData[8]);
            cmdIns.Parameters.AddWithValue("@strWhere", stringUserData[9]);  // Not encrypted

            // Add the output parameters onto the command
            cmdIns.Parameters.Add(returnValue);
            cmdIns.Parameters.Add(returnStatus);

            conIns.Open();
            cmdIns.ExecuteNonQuery();
            conIns.Close();


            objRet[0] = returnStatus.Value.ToString();
            objRet[1] = returnValue.Value.ToString();

            return objRet;


        }

        /// <summary>
        /// reset_other_user()
        /// </summary>
        /// <param name="stringUserData"></param>
        /// <returns></returns>
        public string[] reset_other_user(string[] stringUserData) {
            //DB

            string[] objRet = new string[2];

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Same shape and return as insert_user.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            string myProc = "Users";
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;


            VistaDBConnection conIns = new VistaDBConnection(connectionString);
            VistaDBCommand cmdIns = new VistaDBCommand(myProc, conIns);
            cmdIns.CommandType = CommandType.StoredProcedure;

            // Identical parameters again; only the control value selects the reset.
            cmdIns.Parameters.AddWithValue("@strSPControl", "reset_other_user");
            cmdIns.Parameters.AddWithValue("@strUsername", stringUserData[1]);
            cmdIns.Parameters.AddWithValue("@strEmail", stringUserData[2]);
            cmdIns.Parameters.AddWithValue("@strFullname", stringUserData[3]);
            cmdIns.Parameters.AddWithValue("@strAddress", stringUserData[4]);
            cmdIns.Parameters.AddWithValue("@strLocalID", stringUserData[5]);
            cmdIns.Parameters.AddWithValue("@strAccountInfo", stringUserData[6]);
            cmdIns.Parameters.AddWithValue("@strGroupID", stringUserData[7]);
            cmdIns.Parameters.AddWithValue("@strActive", stringUserData[8]);
            cmdIns.Parameters.AddWithValue("@strWhere", stringUserData[9]);  // Not encrypted

            // Add the output parameters onto the command
            cmdIns.Parameters.Add(returnValue);
            cmdIns.Parameters.Add(returnStatus);

            conIns.Open();
            cmdIns.ExecuteNonQuery();
            conIns.Close();


            objRet[0] = returnStatus.Value.ToString();
            objRet[1] = returnValue.Value.ToString();

            return objRet;


        }


        /// <summary>
        /// select_all_user_ids()
        /// </summary>
        /// <param name="strUserId"></param>
        /// <returns></returns>
        public string[] select_all_user_ids(string strUserId) {
            //DB

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // The output parameters are attached but their values are not read by this method.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            // Slot 0 is reserved for the count, so the array starts with length 1.
            int intResizeArray = 1;
            string[] strResizeArray = new string[intResizeArray];

            string myProc = "Users";

            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;

            VistaDBConnection con = new VistaDBConnection(connectionString);
            VistaDBCommand cmd = new VistaDBCommand(myProc, con);
            cmd.CommandType = CommandType.StoredProcedure;

            // The user id goes in @strUserG3 here, not G2 as in the record selects.
            cmd.Parameters.AddWithValue("@strSPControl", "select_all_user_ids");
            cmd.Parameters.AddWithValue("@strUserG1", string.Empty);
            cmd.Parameters.AddWithValue("@strUserG2", string.Empty);
            cmd.Parameters.AddWithValue("@strUserG3", strUserId);


            // Add the output parameters onto the command
            cmd.Parameters.Add(returnValue);
            cmd.Parameters.Add(returnStatus);

            con.Open();
            VistaDBDataReader dr = cmd.ExecuteReader();

            while (dr.Read()) {

                // Each row grows the array by one; the new id goes in the last slot.
                intResizeArray = intResizeArray + 1;


                ReDim(ref strResizeArray, intResizeArray);

                // The first row lands in slot 1, the second in slot 2, and so on.
                strResizeArray[intResizeArray - 1] = dr.GetString(dr.GetOrdinal("iUserID"));
            }

            dr.Close();
            con.Close();

            // The length minus one is the number of ids. Three rows give a length of 4 and "3" in
            // slot 0; no rows give just "0".
            intResizeArray = intResizeArray - 1;

            strResizeArray[0] = intResizeArray.ToString();

            return strResizeArray;


        }
        
        /// <summary>
        /// insert_usergroup()
        /// </summary>
        /// <param name="stringUserGroupData"></param>
        /// <returns></returns>
        public string[] insert_usergroup(string[] stringUserGroupData) {
            //DB

            string[] objRet = new string[2];
            
            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Same two-string return as insert_user.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            // The UserGroups procedure handles group operations, chosen by @strSPControl.
            string myProc = "UserGroups";
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;


            // Insert row
            VistaDBConnection conIns = new VistaDBConnection(connectionString);
            VistaDBCommand cmdIns    = new VistaDBCommand(myProc, conIns);
            cmdIns.CommandType       = CommandType.StoredProcedure;

            cmdIns.Parameters.AddWithValue("@strSPControl", "insert_usergroup");
            // Input positions come from the myData_USERGROUPS enum, so the caller's array must
            // follow that enum's order.
            cmdIns.Parameters.AddWithValue("@strGroupname", stringUserGroupData[(int)myData_USERGROUPS.sGroupName]);
            cmdIns.Parameters.AddWithValue("@strDescription", stringUserGroupData[(int)myData_USERGROUPS.sDescription]);
            // The level is parsed to int before the connection opens, so a non-numeric level
            // throws FormatException and no database call is made.
            cmdIns.Parameters.AddWithValue("@strLevel", int.Parse(stringUserGroupData[(int)myData_USERGROUPS.iLevel]));
            cmdIns.Parameters.AddWithValue("@strfkUserId", stringUserGroupData[(int)myData_USERGROUPS.fkUserID]);
            cmdIns.Parameters.AddWithValue("@strActive", stringUserGroupData[(int)myData_USERGROUPS.sActive]);
            cmdIns.Parameters.AddWithValue("@strWhere", stringUserGroupData[(int)myData_USERGROUPS.sPassword]);  // Not encrypted

            // Add the output parameters onto the command
            cmdIns.Parameters.Add(returnValue);
            cmdIns.Parameters.Add(returnStatus);

            conIns.Open();
            cmdIns.ExecuteNonQuery();
            conIns.Close();


            objRet[0] = returnStatus.Value.ToString();
            objRet[1] = returnValue.Value.ToString();

            return objRet;


        }

        /// <summary>
        /// update_usergroup()
        /// </summary>
        /// <param name="stringUserGroupData"></param>
        /// <returns></returns>
        public string[] update_usergroup(string[] stringUserGroupData) {
            //DB

            string[] objRet = new string[2];

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Same shape and return as insert_usergroup.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            string myProc = "UserGroups";
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;


            VistaDBConnection conIns = new VistaDBConnection(connectionString);
            VistaDBCommand cmdIns    = new VistaDBCommand(myProc, conIns);
            cmdIns.CommandType       = CommandType.StoredProcedure;

            // The parameters match insert_usergroup; only the control value differs.
            cmdIns.Parameters.AddWithValue("@strSPControl", "update_usergroup");
            cmdIns.Parameters.AddWithValue("@strGroupname", stringUserGroupData[(int)myData_USERGROUPS.sGroupName]);
            cmdIns.Parameters.AddWithValue("@strDescription", stringUserGroupData[(int)myData_USERGROUPS.sDescription]);
            cmdIns.Parameters.AddWithValue("@strLevel", int.Parse(stringUserGroupData[(int)myData_USERGROUPS.iLevel]));
            cmdIns.Parameters.AddWithValue("@strfkUserId", stringUserGroupData[(int)myData_USERGROUPS.fkUserID]);
            cmdIns.Parameters.AddWithValue("@strActive", stringUserGroupData[(int)myData_USERGROUPS.sActive]);
            cmdIns.Parameters.AddWithValue("@strWhere", stringUserGroupData[(int)myData_USERGROUPS.sPassword]);  // Not encrypted

            // Add the output parameters onto the command
            cmdIns.Parameters.Add(returnValue);
            cmdIns.Parameters.Add(returnStatus);

            conIns.Open();
            cmdIns.ExecuteNonQuery();
            conIns.Close();


            objRet[0] = returnStatus.Value.ToString();
            objRet[1] = returnValue.Value.ToString();

            return objRet;


        }

        /// <summary>
        /// delete_usergroup()
        /// </summary>
        /// <param name="stringUserGroupData"></param>
        /// <returns></returns>
        public string[] delete_usergroup(string[] stringUserGroupData) {
            //DB

            string[] objRet = new string[2];

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // Same two-string return as insert_usergroup.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            string myProc = "UserGroups";
            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;


            VistaDBConnection conIns = new VistaDBConnection(connectionString);
            VistaDBCommand cmdIns    = new VistaDBCommand(myProc, conIns);
            cmdIns.CommandType       = CommandType.StoredProcedure;

            cmdIns.Parameters.AddWithValue("@strSPControl", "delete_usergroup");
            cmdIns.Parameters.AddWithValue("@strGroupname", stringUserGroupData[(int)myData_USERGROUPS.sGroupName]);
            cmdIns.Parameters.AddWithValue("@strDescription", string.Empty);  // Deletion doesn't call for non-primary fields
            // @strLevel is sent as an empty string here, unlike the parsed int in insert and
            // update.
            cmdIns.Parameters.AddWithValue("@strLevel", string.Empty);
            cmdIns.Parameters.AddWithValue("@strfkUserId", string.Empty);
            cmdIns.Parameters.AddWithValue("@strActive", string.Empty);
            // The last field is sent as in the other group commands.
            cmdIns.Parameters.AddWithValue("@strWhere", stringUserGroupData[(int)myData_USERGROUPS.sPassword]);  // Not encrypted

            // Add the output parameters onto the command
            cmdIns.Parameters.Add(returnValue);
            cmdIns.Parameters.Add(returnStatus);

            conIns.Open();
            cmdIns.ExecuteNonQuery();
            conIns.Close();


            objRet[0] = returnStatus.Value.ToString();
            objRet[1] = returnValue.Value.ToString();

            return objRet;


        }


        /// <summary>
        /// select_usergroup_data()
        /// </summary>
        /// <param name="strUserGroupData"></param>
        /// <param name="strUserId"></param>
        /// <returns></returns>
        public string[,] select_usergroup_data(string strUserGroupData, string strUserId) {
            //DB

            string strReturnStatus = "0";
            // Returns the same row-0 status layout as select_user_record, with 7 columns.
            string strProcedureStatus = string.Empty;

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            int intResizeArray = 0;
            string[,] strResizeArray;
            strResizeArray = new string[intResizeArray + 1, 7];



            string myProc = "select_usergroup_data";

            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;

            VistaDBConnection con = new VistaDBConnection(connectionString);
            VistaDBCommand cmd = new VistaDBCommand(myProc, con);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue("@strSPControl", "select_usergroup_data");
            // The group name goes in @strUserG1 and the user id in @strUserG3; no @strUserG2 is
            // sent.
            cmd.Parameters.AddWithValue("@strUserG1", strUserGroupData);
            cmd.Parameters.AddWithValue("@strUserG3", strUserId);


            // Add the output parameters onto the commands
            cmd.Parameters.Add(returnValue);
            cmd.Parameters.Add(returnStatus);


            con.Open();
            VistaDBDataReader dr = cmd.ExecuteReader();

            while (dr.Read()) {

                intResizeArray = intResizeArray + 1;

                // Rows grow with the column count fixed at 7, so earlier rows stay in place.
                ReDim2dim(ref strResizeArray, intResizeArray + 1, 7);

                strResizeArray[intResizeArray, 1] = dr.GetString(dr.GetOrdinal("sGroupName"));
                strResizeArray[intResizeArray, 2] = dr.GetString(dr.GetOrdinal("sDescription"));
                strResizeArray[intResizeArray, 3] = dr.GetString(dr.GetOrdinal("iLevel"));

                strResizeArray[intResizeArray, 4] = dr.GetString(dr.GetOrdinal("fkUserID"));

                strResizeArray[intResizeArray, 5] = dr.GetString(dr.GetOrdinal("tDateCreated"));
                strResizeArray[intResizeArray, 6] = dr.GetString(dr.GetOrdinal("tDateModified"));


            }

            dr.Close();
            con.Close();


            // Same outcome codes as select_user_record: "1" for none, "0" for one, "5" for
            // several, "6" for a procedure error.
            if (returnStatus.Value.ToString() == "0") {
                switch (intResizeArray) {
                    case 0:
                        strReturnStatus = "1";
                        strProcedureStatus = "unknown error";
                        break;
                    case 1:
                        strReturnStatus = "0";
                        strProcedureStatus = string.Empty;
                        break;
                    default:
                        strReturnStatus = "5";
                        strProcedureStatus = "unknown error";
                        break;

                }
            } else {
                strReturnStatus = "6";
                strProcedureStatus = returnValue.Value.ToString() + " [procedure error]";
            }



            // Select result to IP, strReturnStatus
            strResizeArray[0, 0] = strReturnStatus;
            // The status row is written last, after resizing.
            strResizeArray[0, 1] = strProcedureStatus;


            return strResizeArray;




        }

        /// <summary>
        /// select_all_usergroups()
        /// </summary>
        /// <param name="strUserId"></param>
        /// <returns></returns>
        public string[] select_all_usergroups(string strUserId) {
            //DB

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            // Slot 0 is reserved for the procedure status, written after the reader closes.
            int intResizeArray = 1;
            string[] strResizeArray = new string[intResizeArray];

            string myProc = "UserGroups";

            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;

            VistaDBConnection con = new VistaDBConnection(connectionString);
            VistaDBCommand cmd    = new VistaDBCommand(myProc, con);
            cmd.CommandType       = CommandType.StoredProcedure;

            // Only @strUserG1 (empty) and @strUserG3 (the user id) are sent.
            cmd.Parameters.AddWithValue("@strSPControl", "select_all_usergroups");
            cmd.Parameters.AddWithValue("@strUserG1", string.Empty);
            cmd.Parameters.AddWithValue("@strUserG3", strUserId);


            // Add the output parameters onto the command
            cmd.Parameters.Add(returnValue);
            cmd.Parameters.Add(returnStatus);

            con.Open();
            VistaDBDataReader dr = cmd.ExecuteReader();

            while (dr.Read()) {

                intResizeArray = intResizeArray + 1;

                // Math.Max keeps at least nine slots, so slots 1 to 8 exist from the first row on.
                ReDim(ref strResizeArray, Math.Max(intResizeArray, 9));

                // Array element 0 is later used for return status

                strResizeArray[1] = dr.GetString(dr.GetOrdinal("sGroupName"));
                strResizeArray[2] = dr.GetString(dr.GetOrdinal("sDescription"));
                strResizeArray[3] = dr.GetString(dr.GetOrdinal("iLevel"));

                // fkUserID is read as an integer and tDateCreated and tDateLastChanged as dates.
                // tDateModified is read as a string.
                strResizeArray[4] = dr.GetInt32(dr.GetOrdinal("fkUserID")).ToString();

                strResizeArray[5] = dr.GetString(dr.GetOrdinal("sActive"));

                strResizeArray[6] = dr.GetDateTime(dr.GetOrdinal("tDateCreated")).ToString();
                strResizeArray[7] = dr.GetString(dr.GetOrdinal("tDateModified"));
                strResizeArray[8] = dr.GetDateTime(dr.GetOrdinal("tDateLastChanged")).ToString();
            }

            dr.Close();
            con.Close();


            // The status is written after the reader closes. With no rows, the array has only this
            // slot.
            strResizeArray[0] = returnStatus.Value.ToString();


            return strResizeArray;


        }

        /// <summary>
        /// select_all_usergroup_ids()
        /// </summary>
        /// <param name="strSPControl"></param>
        /// <param name="strUserId"></param>
        /// <returns></returns>
        public string[] select_all_usergroup_ids(string strSPControl, string strUserId){
        // DB

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            // The output parameters are attached; only the row data is used.
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            // Slot 0 is reserved for the count, as in select_all_user_ids.
            int intResizeArray = 1;
            string[] strResizeArray = new string[intResizeArray];

            string myProc = "UserGroups";

            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;

            VistaDBConnection con = new VistaDBConnection(connectionString);
            VistaDBCommand cmd = new VistaDBCommand(myProc, con);
            cmd.CommandType = CommandType.StoredProcedure;

            // The caller supplies the control value, so the same reader serves any UserGroups
            // operation that returns sGroupName rows.
            cmd.Parameters.AddWithValue("@strSPControl", strSPControl);
            cmd.Parameters.AddWithValue("@strUserG1", string.Empty);
            cmd.Parameters.AddWithValue("@strUserG3", strUserId);


            // Add the output parameters onto the command
            cmd.Parameters.Add(returnValue);
            cmd.Parameters.Add(returnStatus);

            con.Open();
            VistaDBDataReader dr = cmd.ExecuteReader();

            while (dr.Read()) {

                intResizeArray = intResizeArray + 1;


                // Each row adds one slot; the name goes in the last one.
                ReDim(ref strResizeArray, intResizeArray);

                strResizeArray[intResizeArray - 1] = dr.GetString(dr.GetOrdinal("sGroupName"));
            }

            dr.Close();
            con.Close();

            intResizeArray = intResizeArray - 1;

            // Slot 0 becomes the number of names. With no rows the result is just "0".
            strResizeArray[0] = intResizeArray.ToString();

            return strResizeArray;


        }

        /// <summary>
        /// select_usergroup_names_docu()
        /// </summary>
        /// <param name="strUserId"></param>
        /// <returns></returns>
        public string[,] select_usergroup_names_docu(string strUserId) {
            //DB

            // Define the output parameters
            VistaDBParameter returnValue = new VistaDBParameter("@returnValue", VistaDBType.NVarChar, 256);
            VistaDBParameter returnStatus = new VistaDBParameter("@returnStatus", VistaDBType.NVarChar, 1);
            returnValue.Direction = System.Data.ParameterDirection.Output;
            returnStatus.Direction = System.Data.ParameterDirection.Output;


            // The array starts with one row of four columns. Row 0 is never filled here; no status
            // is written into it.
            int intResizeArray = 1;
            string[,] strResizeArray = new string[intResizeArray, 4];

            string myProc = "UserGroups";

            var connectionString = System.Configuration.ConfigurationManager.ConnectionStrings["vdbConnectionString"].ConnectionString;

            VistaDBConnection con = new VistaDBConnection(connectionString);
            VistaDBCommand cmd = new VistaDBCommand(myProc, con);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue("@strSPControl", "select_usergroup_names_docu");
            cmd.Parameters.AddWithValue("@strUserG1", string.Empty);
            cmd.Parameters.AddWithValue("@strUserG3", strUserId);


            // Add the output parameters onto the command
            cmd.Parameters.Add(returnValue);
            cmd.Parameters.Add(returnStatus);

            con.Open();
            VistaDBDataReader dr = cmd.ExecuteReader();

            while (dr.Read()) {

                intResizeArray = intResizeArray + 1;


                // Grows by one row per record with four columns fixed, so earlier rows keep their
                // cells.
                ReDim2dim(ref strResizeArray, intResizeArray, 4);

                // The record goes in the last row, columns 1 to 3. Two records give three rows,
                // with rows 1 and 2 filled and row 0 all null.
                strResizeArray[intResizeArray - 1, 1] = dr.GetString(dr.GetOrdinal("sGroupName"));
                strResizeArray[intResizeArray - 1, 2] = dr.GetString(dr.GetOrdinal("sDescription"));
                strResizeArray[intResizeArray - 1, 3] = dr.GetString(dr.GetOrdinal("sActive"));
            }

            dr.Close();
            con.Close();

            // Callers get the record count from GetLength(0) minus one.
            return strResizeArray;


        }

        
        
        /// <summary>
        /// Read meta data
        /// </summary>
        public void get_meta_files() {
            // Reads up to 160 characters from /images/meta_data

            string pageUserHostAddress = Request.UserHostAddress;

            // Both keys are cleared first, so a missing or unreadable file leaves them empty.
            Session["s_Announce"] = string.Empty;
            Session["s_Header"] = string.Empty;
            // line holds only the first line of the announcement file.
            string line = string.Empty;

            // These paths are resolved from the application root with "~/", unlike the folder
            // scans that start from the requested page's directory.
            string announcementFile = Server.MapPath("~/images/meta_data") + "/announcement.txt";

            // A missing file is skipped without logging.
            if (File.Exists(announcementFile)) {
                try {
                    TextReader tr = new StreamReader(announcementFile);

                    // ReadLine returns null for a completely empty file. line.Length then throws,
                    // and the catch logs "unable to read". The "empty file" branch fires only when
                    // the first line is empty but the file has more content.
                    line = tr.ReadLine();
                    tr.Close();

                    if (line.Length > 0) {
                        // Announcements longer than 160 characters are cut to 160.
                        if (line.Length > 160) {
                            Session["s_Announce"] = line.Substring(0, 160);
                        } else {
                            Session["s_Announce"] = line;
                        }

                    } else {
                        // The log entry includes the visitor's address from
                        // Request.UserHostAddress.
                        logo_sub(pageUserHostAddress, "Found announcement.txt and empty file.");
                    }
                } catch {
                    logo_sub(pageUserHostAddress, "Found announcement.txt but unable to read.");
                }
            }



            string line2 = string.Empty;

            // Header
            string headerFile = Server.MapPath("~/images/meta_data") + "/header.txt";

            // The header follows the same logic as the announcement, with a limit of 874
            // characters.
            if (File.Exists(headerFile)) {
                try {
                    TextReader tr = new StreamReader(headerFile);

                    // As with the announcement, an entirely empty file throws on Length and is
                    // logged as unreadable.
                    line2 = tr.ReadLine();
                    tr.Close();

                    if (line2.Length > 0) {
                        // Headers longer than 874 characters are cut to 874.
                        if (line2.Length > 874) {
                            Session["s_Header"] = line2.Substring(0, 874);
                        } else {
                            Session["s_Header"] = line2;
                        }

                    } else {
                        logo_sub(pageUserHostAddress, "Found header.txt and empty file.");
                    }
                } catch {
                    logo_sub(pageUserHostAddress, "Found header.txt but unable to read.");
                }
            }

        }





        /// <summary>
        /// Reads information from settings_global/expinit.gz file.
        /// </summary>
        public string[] read_L() {
            //I/O
            string[] strExpInit = new string[9];

            // Slot 0 reports the outcome: "0" read, "1" read error, "2" file missing. Slots 1 to 8
            // receive the stored strings.
            string fxml1 = System.Web.HttpContext.Current.Server.MapPath("~/settings_global/expinit.gz");

            if (File.Exists(fxml1)) {
                FileStream fileStreamI = null;
                BinaryReader binaryReaderI = null;

                try {
                    // FileMode.Open fails if the file vanishes after the Exists check; the catch
                    // then reports "1".
                    fileStreamI = new FileStream(System.Web.HttpContext.Current.Server.MapPath("~/settings_global/expinit.gz"), System.IO.FileMode.Open);
                    GZipStream decompress = new GZipStream(fileStreamI, CompressionMode.Decompress);
                    binaryReaderI = new BinaryReader(decompress);

                    // ReadString reads length-prefixed strings, so these eight reads must match
                    // the eight Write calls in write_L in count and order.
                    strExpInit[1] = binaryReaderI.ReadString();
                    strExpInit[2] = binaryReaderI.ReadString();
                    strExpInit[3] = binaryReaderI.ReadString();
                    strExpInit[4] = binaryReaderI.ReadString();
                    strExpInit[5] = binaryReaderI.ReadString();
                    strExpInit[6] = binaryReaderI.ReadString();
                    strExpInit[7] = binaryReaderI.ReadString();
                    strExpInit[8] = binaryReaderI.ReadString();
                    // Success is set only after all eight strings are read.
                    strExpInit[0] = "0";

                } catch {
                    // On a short or corrupt file, strings read before the failure stay in their
                    // slots, but the status is "1".
                    strExpInit[0] = "1";
                } finally {
                    if (binaryReaderI != null) {
                        // Closing the reader also closes the GZipStream and the file beneath it;
                        // the file is then closed again explicitly.
                        binaryReaderI.Close();
                    }

                    if (fileStreamI != null) {
                        fileStreamI.Close();
                    }
                }


            } else {
                // File not found
                strExpInit[0] = "2";

            }

            return strExpInit;



        }
        
        /// <summary>
        /// Writes the settings_global/expinit.gz file.
        /// </summary>
        /// <param name="strArrayInput"></param>
        /// <returns></returns>
        public string write_L(string[] strArrayInput) {
            //I/O
            string strRetVal = string.Empty;

            FileStream fileStreamI = null;
            BinaryWriter binaryWriterI = null;

            try {
                // The file is created if absent and opened for writing if present.
                fileStreamI = new FileStream(System.Web.HttpContext.Current.Server.MapPath("~/settings_global/expinit.gz"), System.IO.FileMode.OpenOrCreate);
                GZipStream compress = new GZipStream(fileStreamI, CompressionMode.Compress);
                binaryWriterI = new BinaryWriter(compress);

                // Writes strArrayInput[1] to [8]; slot 0 is ignored. An array shorter than nine
                // elements throws, and the result is "1".
                binaryWriterI.Write(strArrayInput[1]);
                binaryWriterI.Write(strArrayInput[2]);
                binaryWriterI.Write(strArrayInput[3]);
                binaryWriterI.Write(strArrayInput[4]);
                binaryWriterI.Write(strArrayInput[5]);
                binaryWriterI.Write(strArrayInput[6]);
                binaryWriterI.Write(strArrayInput[7]);
                binaryWriterI.Write(strArrayInput[8]);


                // "0" is set before the finally block flushes and closes the streams.
                strRetVal = "0";

            } catch {
                strRetVal = "1";
            } finally {
                if (binaryWriterI != null) {
                    // Closing the writer closes the GZipStream, which writes the end of the
                    // compressed data. Without it, read_L could not read the file back.
                    binaryWriterI.Flush();
                    binaryWriterI.Close();
                }
                if (fileStreamI != null) {
                    fileStreamI.Close();
                }
            }

            return strRetVal;
        }

        /// <summary>
        /// Get check segment
        /// </summary>
        /// <param name="strInputOri"></param>
        /// <param name="strProB"></param>
        /// <param name="strVer"></param>
        /// <returns></returns>

        public string get_checksegment(string strInputOri, string strProB, string strVer) {
            //I/O
            string strTable = "CHECKSEGMENT_TABLE_PLACEHOLDER";
            // The table length is the modulus that maps each weighted sum to a table character.
            int strTableLen = strTable.Length;
            // Six weights, one per byte position within a group of six.
            int[] intPrime = { 1, 3, 5, 7, 11, 13 };
            byte[] bytAsciiOri = new byte[24];
            // The segment starts with strVer's first character; an empty strVer throws here.
            string strChecksegment = strVer.Substring(0, 1);
            int intSum = 0;

            //convert the string to array
            System.Text.ASCIIEncoding ascoding = new System.Text.ASCIIEncoding();
            // GetBytes replaces the preset 24-byte array with one sized to the input; characters
            // outside ASCII become '?'.
            bytAsciiOri = ascoding.GetBytes(strInputOri);

            // Four groups of six bytes cover input bytes 0 to 23.
            for (int icount1 = 0; icount1 < 4; icount1++) {
                intSum = 0;
                for (int icount2 = 0; icount2 < 6; icount2++) {
                    try {
                        // For group g, byte g*6+k is multiplied by weight k. Six bytes of 65 give
                        // 65 * (1+3+5+7+11+13) = 2600.
                        intSum = intSum + bytAsciiOri[icount1 * 6 + icount2] * intPrime[icount2];
                    } catch {
                        // Past the end of a shorter input, the sum resets to 0, and later terms of
                        // that group also fail. For a 20-byte input, group 3 (bytes 18 to 23)
                        // therefore ends at 0.
                        intSum = 0;
                    }
                }

                // sum % table length picks one table character per group: the 2600 example uses
                // the character at 2600 % strTableLen.
                strChecksegment = strChecksegment + strTable[intSum % strTableLen].ToString();
            }

            // The result is one version character, four table characters and strProB in upper
            // case. With a one-character strProB that is six characters.
            strChecksegment = strChecksegment + strProB.ToUpper();


            return strChecksegment;


        }


        /// <summary>
        /// Resizes a string array, keeping the elements that fit.
        /// </summary>
        /// <param name="arrArray"></param>
        /// <param name="arrLength"></param>
        public void ReDim(ref string[] arrArray, int arrLength) {
            // A new array is always built, and the caller's reference is replaced through ref.
            string[] tempArray = new string[arrLength];

            if ((arrLength > arrArray.Length)) {
                // Growing keeps every element; the new slots are null. [a, b] resized to 3 gives
                // [a, b, null].
                Array.Copy(arrArray, 0, tempArray, 0, arrArray.Length);
                arrArray = tempArray;
            } else {
                // Shrinking or keeping the same length keeps the first arrLength elements.
                Array.Copy(arrArray, 0, tempArray, 0, arrLength);
                arrArray = tempArray;
            }

        }

        /// <summary>
        /// Resizes a two-dimensional string array, copying its elements in flat (row-major) order.
        /// </summary>
        /// <param name="arrArray"></param>
        /// <param name="arrRowLength"></param>
        /// <param name="arrColLength"></param>
        public void ReDim2dim(ref string[,] arrArray, int arrRowLength, int arrColLength) {
            // Array.Copy treats a two-dimensional array as one flat row-major sequence.
            string[,] tempArray = new string[arrRowLength, arrColLength];

            if ((arrRowLength > arrArray.GetLength(0)) || (arrColLength > arrArray.GetLength(1))) {
                // Cells keep their row and column only when the column count is unchanged. Growing
                // 2x3 to 3x3 copies six cells to the same positions. A different column count
                // shifts them.
                Array.Copy(arrArray, 0, tempArray, 0, arrArray.Length);
                arrArray = tempArray;
            } else {
                // When the new shape is no larger in either dimension, the copy fills the new
                // array from the start of the flat order.
                Array.Copy(arrArray, 0, tempArray, 0, tempArray.Length);
                arrArray = tempArray;
            }
        }





        /// <summary>
        /// Check the enviroment (10 points).
        /// </summary>
        /// <returns></returns>
        public string[] strArrayEnviro() {

            // Slots 0 to 4 are check results: expinit.gz read, settings_adc.gz read, checksum,
            // site-status match and signature match. Slots 5 to 9 hold scope values.
            var strErr = new string[10];

            strErr[0] = "0";
            strErr[1] = "0";
            strErr[2] = "0";
            strErr[3] = "0";
            strErr[4] = "0";
            strErr[5] = "0";
            strErr[6] = "0";
            strErr[7] = "0";
            strErr[8] = "0";
            strErr[9] = "0";


            // Stays "1" unless the web service call fails. It decides whether the returned scope
            // is saved.
            string strTransfer = "1";

            string sLicensefileLine1Result = string.Empty;

            // Rows 1 to 28 are used and row 0 is not. Column 1 is a flag ("OK" or "manual"),
            // column 2 "OK", and column 3 the value.
            string[][] ArrCD = new string[29][];
            for (int idx = 0; idx < 29; idx++) {
                ArrCD[idx] = new string[4];
            }


            // Step #1 Read the settings files
            
            XElement settings_xml = XElement.Load(System.Web.HttpContext.Current.Server.MapPath("~/carriersite/settings_global/settings.xml"));

            // Read from settings.xml again rather than from Session.
            string sPortalSyncDir = (string)settings_xml.Element("Server").Element("s_PortalSyncDir") ?? String.Empty;
            // Year, month and day are joined without padding, so month 3 and day 7 give the year
            // followed by "37". This is compared with s_PortalSyncDir below.
            string pageToday      = (string)DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString() ?? string.Empty;  
            string pageVersion    = (string)settings_xml.Element("General").Element("s_Version") ?? string.Empty;
            string pageAlternateLocation = (string)settings_xml.Element("Server_Time_outs").Element("s_AlternateLocation") ?? string.Empty;


            FileStream fileStreamEZ = null;
            BinaryReader binaryReaderEZ = null;

            string pageTransportUserId    = string.Empty;
            string s_tbl_expslic          = string.Empty;
            string s_tbl_expslic_key      = string.Empty;
            string pageParsedMacMac       = string.Empty;
            
            // All four time strings default to a fixed base value, formatted with the current
            // culture.
            DateTime myTimeU0 = DateTime.Parse("1990-01-01 00:00:00");
            string myTime1 = myTimeU0.ToString(); // Update date 1
            string myTime2 = myTimeU0.ToString(); // Update date 2
            string myTime3 = myTimeU0.ToString(); // Last license check


            //Load expinit.gz

            try {
                // Reads the eight strings written by write_L in the same order. The eighth is read
                // and discarded.
                fileStreamEZ = new FileStream(Server.MapPath("~/settings_global/expinit.gz"), System.IO.FileMode.Open);
                GZipStream decompress = new GZipStream(fileStreamEZ, CompressionMode.Decompress);
                binaryReaderEZ = new BinaryReader(decompress);

                pageTransportUserId     = binaryReaderEZ.ReadString();
                s_tbl_expslic           = binaryReaderEZ.ReadString();
                s_tbl_expslic_key       = binaryReaderEZ.ReadString();
                pageParsedMacMac        = binaryReaderEZ.ReadString();

                myTime1                 = binaryReaderEZ.ReadString();
                myTime2                 = binaryReaderEZ.ReadString();
                myTime3                 = binaryReaderEZ.ReadString();

                binaryReaderEZ.ReadString();
                // Reached only when all eight strings were read.
                strErr[0]               = "0";


                binaryReaderEZ.Close();
                fileStreamEZ.Close();

            } catch {
                // Any failure, including a missing file, sets "1". Step 3 is then skipped, so
                // slots 2 to 4 keep "0".
                strErr[0] = "1";
            
            }

            FileStream fileStreamADC = null;
            BinaryReader binaryReaderADC = null;

            string rawMAC = string.Empty;
            string rawMACCheck   = string.Empty;
            string myTime4 = DateTime.Parse("1990-01-01 00:00:00").ToString(); // Last update of settings_adc.gz
            
            try {
                // Reads the first three strings that this method writes to settings_adc.gz further
                // down. rawMAC and rawMACCheck receive the first two saved scope values and
                // myTime4 the third.
                fileStreamADC = new FileStream(Server.MapPath("~/settings_global/settings_adc.gz"), System.IO.FileMode.Open);
                GZipStream decompress = new GZipStream(fileStreamADC, CompressionMode.Decompress);
                binaryReaderADC = new BinaryReader(decompress);

                rawMAC             = binaryReaderADC.ReadString();
                rawMACCheck        = binaryReaderADC.ReadString();
                myTime4            = binaryReaderADC.ReadString();

                strErr[1] = "0";
                // Slot 5 carries the stored code into the joined result, and later becomes the
                // baseline compared with the service's answer.
                strErr[5] = rawMAC;
                Session["s_LicenseCode"] = rawMAC;
                // A stored code other than "0" shows its companion string as the license label.
                if (rawMAC != "0") {
                    Session["s_LabelLicense"] = rawMACCheck;
                }

                binaryReaderADC.Close();
                fileStreamADC.Close();

            } catch {
                // A missing or unreadable file sets "1", and slot 5 stays "0".
                strErr[1] = "1";
            }


            // Step #3 Check the license file

            if (strErr[0] == "0") {

                // The fourth string from expinit.gz.
                string tmpVar02 = pageParsedMacMac;

                // Row 1 records the raw value before stripping.
                ArrCD[1][1] = "OK";
                ArrCD[1][2] = "OK";
                ArrCD[1][3] = tmpVar02;

                // Colons, dashes and every "0" character are removed before the length check.
                tmpVar02        = tmpVar02.Replace(":", string.Empty);
                tmpVar02        = tmpVar02.Replace("-", string.Empty);
                tmpVar02        = tmpVar02.Replace("0", string.Empty);

                // Exactly 30 characters remain only in the expected shape. get_strOr then compares
                // a segment built from the first 24 with the last 6.
                if (tmpVar02 != string.Empty && tmpVar02.Length == 30) {

                    // Get checksum
                    strErr[2] = get_strOr(tmpVar02);


                } else {
                    // "2" marks a value with the wrong length, distinct from a checksum mismatch
                    // ("1").
                    strErr[2] = "2";
                }


                // Compares the first stored string, lower-cased, with s_SiteStatus, which is "0"
                // at this point.
                if (pageTransportUserId.ToLower() == Session["s_SiteStatus"].ToString()) {
                    strErr[3] = "0";
                } else {
                    strErr[3] = "1";
                }

                // #4 Test block
                if (Convert.ToString(s_tbl_expslic[0]) == Session["s_ReceivingUserSignature"].ToString().Substring(0, 1)) {                
                    strErr[4] = "0";
                } else {
                    strErr[4] = "1";
                }

            }


            // Slots 0 to 4 are joined into a five-character code. All passing gives "00000"; a
            // checksum mismatch alone gives "00100".
            sLicensefileLine1Result = string.Join(string.Empty, strErr, 0, 5);
            

            //Wrong file check
            if (sLicensefileLine1Result != "00000") {
                // Any nonzero check marks the session status "1" and sets the license label to
                // "Reg file error".
                Session["s_Status"] = "1";
                Session["s_LabelLicense"] = "Reg file error";
            }



            /*
             * Get file scope
             */
            string[] strErr2x = new string[5];
            // strResultScopeRet refers to this same array of five "0" values until the service
            // replaces it.
            strErr2x[0] = "0";
            strErr2x[1] = "0";
            strErr2x[2] = "0";
            strErr2x[3] = "0";
            strErr2x[4] = "0";
            string[] strResultScopeRet = strErr2x;

            // The service is contacted only when settings.xml doesn't already hold today's string.
            // A successful call writes that string back, so later sessions the same day skip this
            // block.
            if (sPortalSyncDir != pageToday) {
                
                // Rows 2 to 15 pass the session values, the expinit.gz strings, the five-character
                // check code and the settings_adc.gz strings. Rows 10 and 15 are sent empty.
                ArrCD[2][1] = "OK";
                ArrCD[2][2] = "OK";
                ArrCD[2][3] = Session["s_SiteStatus"].ToString();

                ArrCD[3][1] = "OK";
                ArrCD[3][2] = "OK";
                ArrCD[3][3] = pageTransportUserId;

                ArrCD[4][1] = "OK";
                ArrCD[4][2] = "OK";
                ArrCD[4][3] = Session["s_ReceivingUserSignature"].ToString();

                ArrCD[5][1] = "OK";
                ArrCD[5][2] = "OK";
                ArrCD[5][3] = s_tbl_expslic;

                ArrCD[6][1] = "OK";
                ArrCD[6][2] = "OK";
                ArrCD[6][3] = s_tbl_expslic_key;

                ArrCD[7][1] = "OK";
                ArrCD[7][2] = "OK";
                ArrCD[7][3] = myTime1;

                ArrCD[8][1] = "OK";
                ArrCD[8][2] = "OK";
                ArrCD[8][3] = myTime2;

                ArrCD[9][1] = "OK";
                ArrCD[9][2] = "OK";
                ArrCD[9][3] = myTime3;

                ArrCD[10][1] = "OK";
                ArrCD[10][2] = "OK";
                ArrCD[10][3] = string.Empty;

                ArrCD[11][1] = "OK";
                ArrCD[11][2] = "OK";
                ArrCD[11][3] = sLicensefileLine1Result;   

                ArrCD[12][1] = "OK";
                ArrCD[12][2] = "OK";
                ArrCD[12][3] = rawMAC;

                ArrCD[13][1] = "OK";
                ArrCD[13][2] = "OK";
                ArrCD[13][3] = rawMACCheck;

                ArrCD[14][1] = "OK";
                ArrCD[14][2] = "OK";
                ArrCD[14][3] = myTime4;

                ArrCD[15][1] = "OK";
                ArrCD[15][2] = "OK";
                ArrCD[15][3] = string.Empty;


                // Rows 16 to 21 describe the host: its name, one address from GetHostByName, and
                // up to four from GetHostEntry.
                string strMyHostName = Dns.GetHostName();
                ArrCD[16][1] = "OK";
                ArrCD[16][2] = "OK";
                ArrCD[16][3] = strMyHostName;


                IPAddress[] objArrayOfMyIP = Dns.GetHostByName(strMyHostName).AddressList;
                
                ArrCD[17][1] = "OK";
                ArrCD[17][2] = "OK";
                ArrCD[17][3] = objArrayOfMyIP[0].ToString();


                IPAddress[] objIPAdrList = Dns.GetHostEntry(strMyHostName).AddressList;

                ArrCD[18][1] = "OK";
                ArrCD[18][2] = "OK";

                
                int intIPListLen = objIPAdrList.Length;

                // The data structure holds at most 4 addresses
                for (int i = 0; i < 4; i++) {
                    ArrCD[18 + i][3] = "0.0.0.1";
                }

                if (intIPListLen > 0) {

                    // The count is capped at 4, which bounds the rows written below.
                    intIPListLen = Math.Min(intIPListLen, 4);


                    for (int i = 0; i < intIPListLen - 1; i++) {
                        ArrCD[18 + i][3] = objIPAdrList[i].ToString();
                    }
                }


               

                Uri pageURL = Request.Url;
                // Rows 22 to 25 are flagged "manual" instead of "OK". They hold the request URL,
                // host, SERVER_SOFTWARE and application path.
                ArrCD[22][1] = "manual";
                ArrCD[22][2] = "OK";
                ArrCD[22][3] = pageURL.ToString();


                string pageHost = pageURL.Host.ToString();
                ArrCD[23][1] = "manual";
                ArrCD[23][2] = "OK";
                ArrCD[23][3] = pageHost;

                
                string verGlobal = Request.ServerVariables["SERVER_SOFTWARE"];
                ArrCD[24][1] = "manual";
                ArrCD[24][2] = "OK";
                ArrCD[24][3] = verGlobal;


                string myAppPath = Request.ApplicationPath;
                ArrCD[25][1] = "manual";
                ArrCD[25][2] = "OK";
                ArrCD[25][3] = myAppPath;

                ArrCD[26][1] = "OK";
                ArrCD[26][2] = "OK";
                ArrCD[26][3] = string.Empty;

                // Row 27 carries s_AlternateLocation and row 28 s_Version, both read from
                // settings.xml above.
                ArrCD[27][1] = "OK";
                ArrCD[27][2] = "OK";
                ArrCD[27][3] = pageAlternateLocation;

                ArrCD[28][1] = "OK";
                ArrCD[28][2] = "OK";
                ArrCD[28][3] = pageVersion;

                
                try {

                    // Send the information through a web service to Carrier Admin, and retrieve a returning array

                    PageCarrierWebService pageTrial = new PageCarrierWebService();
                    // WebsiteStatus takes the whole jagged array. Its result is turned into a
                    // string array with ToArray.
                    strResultScopeRet = pageTrial.WebsiteStatus(ArrCD).ToArray();
                    
                    // Copy the new file scope to the environment variable

                    string tmpNewScope2 = strErr[5];
                    // Array.Copy throws when fewer than five values come back. The catch then sets
                    // strTransfer to "0", and nothing is saved.
                    Array.Copy(strResultScopeRet, 0, strErr, 5, 5);  // set pos 5-9 to the new file scope


                    // Ask for a page update
                    if (strResultScopeRet[0] != tmpNewScope2) {
                        Session["s_LabelLicense"] = strResultScopeRet[1];
                    }


                } catch {

                    // Any failure, whether in the call, the conversion or the copy, blocks both
                    // the settings.xml update and the settings_adc.gz write. The next session the
                    // same day will try again.
                    strTransfer = "0";
                }


                /*
                 * Save the returned result to settings_global/settings_adc.gz
                 */
                if (strTransfer == "1") {

                    // Same retry pattern as logo_sub: setting z to 11 exits, and z rises by two
                    // per failure, giving at most five attempts.
                    for (int z = 1; z <= 10; z++) {
                        try {

                            XElement fileXML2x = XElement.Load(System.Web.HttpContext.Current.Server.MapPath("~/carriersite/settings_global/settings.xml"));

                            fileXML2x.Element("Server").SetElementValue("s_PortalSyncDir", pageToday);

                            // settings.xml is the same file global_settings_read loads at each
                            // session start, so the new s_PortalSyncDir takes effect for the next
                            // session.
                            fileXML2x.Save(System.Web.HttpContext.Current.Server.MapPath("~/carriersite/settings_global/settings.xml"));
                            z = 11;

                        } catch {
                            z = z + 1;
                        }
                    }

                    // Update the local date
                    String pageCurrentDate = System.DateTime.Now.ToString();

                    BinaryWriter binaryWriterI = null;

                    try {
                        // Writes the five returned values and then the current local time. The
                        // read at the start of this method takes back the first three.
                        fileStreamADC = new FileStream(Server.MapPath("~/settings_global/settings_adc.gz"), System.IO.FileMode.OpenOrCreate);
                        GZipStream compress = new GZipStream(fileStreamADC, CompressionMode.Compress);
                        binaryWriterI = new BinaryWriter(compress);

                        binaryWriterI.Write(strResultScopeRet[0]);
                        binaryWriterI.Write(strResultScopeRet[1]);
                        binaryWriterI.Write(strResultScopeRet[2]);
                        binaryWriterI.Write(strResultScopeRet[3]);
                        binaryWriterI.Write(strResultScopeRet[4]);

                        binaryWriterI.Write(pageCurrentDate);
                    } catch {
                    } finally {
                        if (binaryWriterI != null) {
                            binaryWriterI.Flush();
                            // Closing the writer finishes the gzip data so the next read can
                            // decompress it.
                            binaryWriterI.Close();
                        }
                        if (fileStreamADC != null) {
                            fileStreamADC.Close();
                        }
                    }

                }
                

            }

            // The caller joins these ten strings, and Session_Start keeps the first six
            // characters.
            return strErr;

        }



        /// <summary>
        /// Returns "0" when the last six characters of the 30-character input equal the segment
        /// built from its first 24, otherwise "1".
        /// </summary>
        private string get_strOr(string strInputOri) {

            // The signature ("C" as set in global_settings_read) becomes the version character
            // that leads the segment.
            string strTable = Session["s_ReceivingUserSignature"].ToString();
            // For the trial edition this is "T", so the expected tail is "C", four table
            // characters, then "T".
            string strProAlpha = Session["s_EditionCode"].ToString().Substring(0, 1);

            string strResetError = "1";

            
            // Both substrings assume at least 24 characters, which the 30-character check before
            // the call ensures.
            if (get_checksegment(strInputOri.Substring(0, 24), strProAlpha, strTable) == strInputOri.Substring(24)) {
                // "0" marks a match and becomes slot 2 of the check array.
                strResetError = "0";
            } else {
                strResetError = "1";
            }

            return strResetError;


        }






    }


}
