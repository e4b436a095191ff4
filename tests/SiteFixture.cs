/*
 * Starts the whole site once for every class in the "Site" collection and stops it afterwards. The
 * constructor climbs from the output folder to the one holding start.sh and gives the script a
 * fresh temporary data folder and fixed ports. It then polls every second, for up to five minutes,
 * until the page answers and port 14330 accepts connections. Dispose stops the script and removes
 * the folder. Browser is the HTTP client the web tests use: one cookie container across requests,
 * plus Url, which remembers where the last response came from.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Runs ./start.sh (the SQL Server stand-in on a fresh database file, fastcgi-mono-server4 and
    /// nginx) for the tests of the "Site" collection, and stops it at the end.
    /// </summary>
    public sealed class SiteFixture : IDisposable
    {
        public const string BaseUrl = "http://127.0.0.1:18080/";
        private readonly Process process;
        private readonly string dataDir;

        public SiteFixture()
        {
            TestEnvironment.Init();
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Each pass moves up one folder. TrimEnd is needed because
            // GetDirectoryName("/a/b/bin/") returns "/a/b/bin", which would leave root unchanged.
            // After trimming, "/a/b/bin" gives "/a/b".
            while (!File.Exists(Path.Combine(root, "start.sh")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            // A new unique folder per run means the database file never carries rows over from an
            // earlier run.
            dataDir = Path.Combine(Path.GetTempPath(), TestEnvironment.Unique("backend-tests-"));
            Directory.CreateDirectory(dataDir);
            // UseShellExecute must be false for EnvironmentVariables to reach the child process.
            var info = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = root, UseShellExecute = false };
            info.EnvironmentVariables["WEB_PORT"] = "18080";
            info.EnvironmentVariables["FCGI_PORT"] = "19000";
            info.EnvironmentVariables["DB_FILE"] = Path.Combine(dataDir, "Resources.db");
            process = Process.Start(info);

            DateTime deadline = DateTime.Now.AddMinutes(5);
            while (!Answers(BaseUrl + "DH/index.aspx") || !Listens(14330))
            {
                // A failed assertion here fails the fixture, so no test in the collection runs.
                // This happens either when the deadline passes or when start.sh exits early.
                Assert.True(DateTime.Now < deadline && !process.HasExited, "start.sh did not bring the site up");
                Thread.Sleep(1000);
            }
        }

        private static bool Answers(string url)
        {
            try
            {
                // Any WebException counts as "not up yet", including error status codes. Other
                // exceptions propagate.
                new Browser().Get(url);
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private static bool Listens(int port)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            // SIGTERM goes to the bash process. The first wait is only for the kill command; the
            // second gives the script up to 30 seconds to finish.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(30000);
            Directory.Delete(dataDir, true);
        }
    }

    /// <summary>
    /// Classes marked [Collection("Site")] share one SiteFixture instance, and xUnit does not run
    /// them in parallel with each other.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    /// <summary>
    /// A browser session: keeps cookies and posts ASP.NET forms back with their hidden fields.
    /// </summary>
    public sealed class Browser
    {
        public readonly CookieContainer Cookies = new CookieContainer();
        /// <summary>
        /// Holds the final URL of the last response, after redirects. Post resolves relative form
        /// actions against it, so a Get must come before the first Post.
        /// </summary>
        public string Url;

        public string Get(string path)
        {
            return Send(path, null);
        }

        /// <summary>
        /// Posts the form of the page last read, with its hidden fields and the given ones.
        /// </summary>
        public string Post(string page, IDictionary<string, string> fields)
        {
            var data = new Dictionary<string, string>();
            // The pattern needs the attributes in exactly the order type, name, id, value. Hidden
            // inputs written in another order are not carried over.
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
            {
                data[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            }
            foreach (KeyValuePair<string, string> field in fields)
            {
                // Given fields override hidden ones of the same name.
                data[field.Key] = field.Value;
            }
            // Only the first form's action is taken. With no match it is "", which resolves to the
            // current Url itself.
            string action = HttpUtility.HtmlDecode(Regex.Match(page, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
            var body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in data)
            {
                body.Append(body.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value));
            }
            // Resolves the action against the last response's URL, not the page's. For example,
            // Url ".../login/Login.aspx" with action "./Login.aspx" gives ".../login/Login.aspx".
            return Send(new Uri(new Uri(Url), action).ToString(), body.ToString());
        }

        public void SetEncryptedCookie(string key, string value)
        {
            // The name is URL-encoded, and the value goes through the same EncryptString.Encrypt
            // the site uses. The site then reads it as if it had set the cookie itself.
            Cookies.Add(new Uri(SiteFixture.BaseUrl), new Cookie(HttpUtility.UrlEncode(key), RecordDataService.EncryptString.Encrypt(value)));
        }

        public bool HasCookie(string key)
        {
            return Cookies.GetCookies(new Uri(SiteFixture.BaseUrl))[HttpUtility.UrlEncode(key)] != null;
        }

        private string Send(string url, string form)
        {
            // A path without a scheme is appended to BaseUrl, so "login/Login.aspx" must not start
            // with a slash.
            var request = (HttpWebRequest)WebRequest.Create(url.StartsWith("http") ? url : SiteFixture.BaseUrl + url);
            request.CookieContainer = Cookies;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = Encoding.UTF8.GetBytes(form);
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(bytes, 0, bytes.Length);
                }
            }
            // GetResponse throws WebException on error statuses and follows redirects itself,
            // which is why ResponseUri can differ from url.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                Url = response.ResponseUri.ToString();
                return reader.ReadToEnd();
            }
        }
    }
}
