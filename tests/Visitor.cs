using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;

// The tests share one served web root and its files, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
    /// <summary>
    /// One visitor of the site that `bash site.sh test` serves: a session of its own, kept by cookie.
    /// </summary>
    public sealed class Visitor : IDisposable {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL");
        public static readonly string WebRoot = Environment.GetEnvironmentVariable("WEB_ROOT");

        private readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        public Visitor() {
            client.DefaultRequestHeaders.UserAgent.ParseAdd("Tests/1.0");
        }

        public string Get(string pathAndQuery) {
            return client.GetStringAsync(Url + pathAndQuery).Result;
        }

        /// <summary>The lines that call.aspx writes for the query.</summary>
        public string[] Page(string query) {
            string text = Get("/call.aspx?" + query);
            return text.Substring(0, Math.Max(0, text.Length - 1)).Split('\n');
        }

        /// <summary>Calls a public function of the application as a page of the site does.</summary>
        public string[] Call(string function, params string[] args) {
            return Page("f=" + function + string.Concat(args.Select(a => "&p=" + Uri.EscapeDataString(a))));
        }

        public string[] Session(params string[] keys) {
            return Page(string.Join("&", keys.Select(k => "s=" + k)));
        }

        /// <summary>The full path of a file or folder of the served web root.</summary>
        public static string Path(string relative) {
            string path = System.IO.Path.Combine(WebRoot, relative);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            return path;
        }

        public void Dispose() {
            client.Dispose();
        }
    }
}
