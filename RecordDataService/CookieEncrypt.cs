/*
 * Writes cookies to the current response and reads them from the current request, URL-encoding
 * names and values on write and URL-decoding values on read, so a key given to SetCookie is found
 * again by GetCookie. The encrypted variants pass the value through EncryptString with its default
 * key before encoding, and decrypt it after decoding. The hex ciphertext passes through URL
 * encoding unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Web;

namespace RecordDataService
{
    /// <summary>
    /// CookieEncrypt 的摘要说明
    /// </summary>
    public class CookieEncrypt
    {

        public static void SetCookie(HttpCookie cookie)
        {
            // Set replaces any cookie of the same name already queued on the response instead of
            // adding a second one.
            HttpContext.Current.Response.Cookies.Set(cookie);
        }

        public static void SetCookie(string key, string valueString)
        {
            key = HttpContext.Current.Server.UrlEncode(key);
            valueString = HttpContext.Current.Server.UrlEncode(valueString);
            SetCookie(new HttpCookie(key, valueString));
        }

        public static void SetCookie(string key, string valueString, DateTime expires)
        {
            key = HttpContext.Current.Server.UrlEncode(key);
            valueString = HttpContext.Current.Server.UrlEncode(valueString);
            SetCookie(new HttpCookie(key, valueString) { Expires = expires });
        }

        public static void SetEncryptedCookie(string key, string valueString)
        {
            valueString = EncryptString.Encrypt(valueString);
            SetCookie(key, valueString);
        }

        public static void SetEncryptedCookie(string key, string valueString, DateTime expires)
        {
            valueString = EncryptString.Encrypt(valueString);
            SetCookie(key, valueString, expires);
        }

        public static string GetEncryptedCookieValue(string key)
        {
            // A missing cookie gives null from GetCookieValue, and Decrypt returns null for null
            // input, so the result is null rather than an exception.
            return EncryptString.Decrypt(GetCookieValue(key));
        }


        public static HttpCookie GetCookie(string key)
        {
            key = HttpContext.Current.Server.UrlEncode(key);
            return HttpContext.Current.Request.Cookies.Get(key);
        }


        public static string GetCookieValue(string key)
        {
            HttpCookie cookie = GetCookie(key);
            string valueString = (cookie == null) ? null : cookie.Value;
            if (valueString != null)
            {
                valueString = HttpContext.Current.Server.UrlDecode(valueString);
            }
            return valueString;
        }
    }
}
