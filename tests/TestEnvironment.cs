using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace BackEnd.Tests
{
    /// <summary>
    /// Makes the test domain an ASP.NET application rooted at the output folder, so that Mono's
    /// System.Web configuration (which takes over ConfigurationManager once System.Web starts)
    /// reads the web.config copied there from App.config, and gives tests a current HttpContext.
    /// </summary>
    internal static class TestEnvironment
    {
        static TestEnvironment()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        }

        public static void Init()
        {
        }

        /// <summary>
        /// A new current HttpContext whose response body goes to the returned writer.
        /// </summary>
        public static StringWriter NewContext()
        {
            var output = new StringWriter();
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("default.aspx", "", output));
            return output;
        }

        /// <summary>
        /// The values of one column of a table, as text, in row order.
        /// </summary>
        public static string[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
