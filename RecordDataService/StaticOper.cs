/*
 * Helpers for Web Forms pages: an alert queued to run when the page loads, and mapping of
 * application-relative paths.
 */
using System.Web;
using System.Web.UI;

namespace RecordDataService
{
    /// <summary>
    /// 页面的常用操作
    /// </summary>
    public class StaticOper
    {
        /// <summary>
        /// 页面加载后以浏览器提示框显示消息
        /// </summary>
        public static void MessagePop(Page page, string message)
        {
            string script = string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(message));
            page.ClientScript.RegisterStartupScript(typeof(Page), "MessagePop" + message, script, true);
        }

        /// <summary>
        /// 将 "~/..." 转为站点的绝对路径
        /// </summary>
        public static string ResolveUrl(string url)
        {
            if (!url.StartsWith("~"))
            {
                return url;
            }
            string appPath = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            // With the application at "/shop", "~/a.aspx" gives "/shop/a.aspx"; at the site root,
            // "/" trims to empty, giving "/a.aspx".
            return appPath.TrimEnd('/') + url.Substring(1);
        }
    }
}
