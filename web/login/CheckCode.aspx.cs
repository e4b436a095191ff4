/*
 * Each request draws a new four-character code, stores it in the session and returns it as an
 * 80×26 PNG. Any code issued earlier in the session is replaced.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// 登录验证码：新的随机码存入 Session["CheckCode"]，并画成图片
/// </summary>
public partial class login_CheckCode : System.Web.UI.Page
{
    private const string CodeChars = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";
    private static readonly Random random = new Random();

    protected void Page_Load(object sender, EventArgs e)
    {
        char[] code = new char[4];
        // The static Random is shared by concurrent requests, and System.Random is not
        // thread-safe.
        lock (random)
        {
            for (int i = 0; i < code.Length; i++)
            {
                code[i] = CodeChars[random.Next(CodeChars.Length)];
            }
        }
        string checkCode = new string(code);
        Session["CheckCode"] = checkCode;

        using (Bitmap image = new Bitmap(80, 26))
        using (Graphics g = Graphics.FromImage(image))
        using (Font font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold))
        using (MemoryStream ms = new MemoryStream())
        {
            g.Clear(Color.White);
            g.DrawString(checkCode, font, Brushes.DarkBlue, 4, 2);
            image.Save(ms, ImageFormat.Png);
            Response.ClearContent();
            Response.ContentType = "image/png";
            Response.BinaryWrite(ms.ToArray());
        }
    }
}
