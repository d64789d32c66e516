// Stand-in for the client of the licence web service (the site's web reference). A licence
// server's stand-in: every call is refused, as the real service refuses a call it cannot take.
using System.Net;

namespace WebReference {
    public class PageCarrierWebService {
        public string[] WebsiteStatus(string[][] ArrCD) {
            throw new WebException("The licence service refused the call.", WebExceptionStatus.ConnectFailure);
        }
    }
}
