/*
 * Checks admin and teacher logins by reading an encrypted cookie and asking the matching service
 * whether its value is a current login. When it is not, it ends the response with a script that
 * sends the whole window to the right login page. The logout methods blank and back-date the same
 * cookie, then redirect the same way. The cookie-name constants tie these methods together, so a
 * login stored under another name is not seen.
 */
using System;
using System.Web;
using RecordDataService;

namespace RecordDataService
{
    public class SystemLogin
    {
        public const string Admin = "@admin";
        public const string Teacher = "@SchoolUser";
        public const string School = "school";


        public static bool isAdminLogin(HttpRequest page)
        {
            string value = CookieEncrypt.GetEncryptedCookieValue(SystemLogin.Admin);
            // A missing or empty cookie value fails without calling the service.
            if (value != null && value != "")
            {
                if (new Admin_Service().isLogin(value))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool isUserLogin(HttpRequest page)
        {
            string value = CookieEncrypt.GetEncryptedCookieValue(SystemLogin.Teacher);
            if (value != null && value != "")
            {
                if (new SchoolUser_Service().isLogin(value))
                {
                    return true;
                }
            }
            return false;
        }

        public static void AdminNotLoginBack(HttpRequest request)
        {
            if (!isAdminLogin(request))
            {
                back(StaticOper.ResolveUrl("~/login/SysLogin.aspx"), true);
            }
        }
        public static void TeacherNotLoginBack(HttpRequest request)
        {
            if (!isUserLogin(request))
            {
                back(StaticOper.ResolveUrl("~/login/Login.aspx"), true);
            }
        }

        /// <summary>
        /// With confirm set, a dialog shows first, but both answers lead to the same URL;
        /// top.location replaces the outermost frame, not just the current one. Response.End stops
        /// the rest of the page from running.
        /// </summary>
        public static void back(string url, bool confirm)
        {
            string notJs = null;
            if (confirm)
            {
                notJs = "<Script Language='JavaScript'>if ( window.confirm('你还没有登录或登录超时！')) { top.location.href='" + url + "' }else{ top.location.href='" + url + "' } </script>";
            }
            else
            {
                notJs = "<Script Language='JavaScript'>top.location.href='" + url + "'</script>";
            }
            HttpContext.Current.Response.Write(notJs);
            HttpContext.Current.Response.End();
        }

        public static string getKeyValue(string key)
        {
           return CookieEncrypt.GetEncryptedCookieValue(key);
        }


        public static void Exist()
        {
            // The cookie name is URL-encoded here, so it has to match the name the login cookie
            // was written under; the past expiry date makes the browser drop it.
            HttpContext.Current.Response.Cookies[HttpContext.Current.Server.UrlEncode(SystemLogin.Admin)].Value = "";
            HttpContext.Current.Response.Cookies[HttpContext.Current.Server.UrlEncode(SystemLogin.Admin)].Expires = DateTime.Now.AddDays(-1.0);
            back(StaticOper.ResolveUrl("~/login/SysLogin.aspx"), false);
        }
        public static void TeacherExist()
        {
            HttpContext.Current.Response.Cookies[HttpContext.Current.Server.UrlEncode(SystemLogin.Teacher)].Value = "";
            HttpContext.Current.Response.Cookies[HttpContext.Current.Server.UrlEncode(SystemLogin.Teacher)].Expires = DateTime.Now.AddDays(-1.0);
            back(StaticOper.ResolveUrl("~/login/Login.aspx"), false);
        }
    }
}
