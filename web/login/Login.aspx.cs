/*
 * Checks a school user's name and password and either shows why sign-in failed or sets encrypted
 * cookies and redirects to the teacher directory.
 */
using System;
using System.Data;
using RecordDataService;

/// <summary>
/// 学校用户登录，成功后进入本校教师目录
/// </summary>
public partial class login_Login : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.TextBox txtUsername;
    protected System.Web.UI.WebControls.TextBox txtPassword;
    protected System.Web.UI.WebControls.Label labTs;

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        DataRow dr = new SchoolUser_Service().Login(txtUsername.Text.Trim(), txtPassword.Text.Trim());
        if (dr == null)
        {
            labTs.Text = " 用户名或密码错误 登录失败！";
        }
        else if (!Convert.ToBoolean(dr["ur_login"]))
        {
            labTs.Text = " 抱歉该用户已被禁止登录！";
        }
        else
        {
            // Both cookies are set before Redirect, which ends the response.
            CookieEncrypt.SetEncryptedCookie(SystemLogin.Teacher, dr["ur_id"].ToString());
            CookieEncrypt.SetEncryptedCookie(SystemLogin.School, dr["ur_school"].ToString());
            Response.Redirect("../school/J1/TeacherDir.aspx", true);
        }
    }
}
