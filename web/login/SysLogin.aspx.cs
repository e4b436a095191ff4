/*
 * Runs the sign-in steps for the system login page: an optional online registration-key check,
 * then a one-time captcha check against the session, then a credential lookup. Each failed step
 * shows a message and stops. On success it writes three encrypted cookies and redirects to the
 * dashboard.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RecordDataService;
using regsiter;


public partial class login_SysLogin : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }

  
    protected void btn_sumbit_Click(object sender, ImageClickEventArgs e)
    {
        //判断注册码是否正确 且有效
        string registerErrorMeg="";
        // Created even when the key check is off; that check runs only when the reg setting is
        // exactly the lowercase string true.
        RegisterClient regSiter = new RegisterClient("A007");
        //判断是否存在reg 配置字段 且为true
        if (ConfigurationManager.AppSettings["reg"] == "true")
        {
            //如果检测不通过 则读取不进行 后面登录操作
            if (!regSiter.CheckKeyOnline(ref registerErrorMeg))
            {
                StaticOper.MessagePop(this, registerErrorMeg);
                return;
            }
        }

        string strCheckCode = txtValidCode.Text;
        object objCheckCode = Session["CheckCode"];
        // The code is cleared before comparing, so each code can be tried only once; a missing
        // session value also fails.
        Session["CheckCode"] = null;
        if ((objCheckCode == null) || strCheckCode.ToLower() != objCheckCode.ToString().ToLower())
        {
            labTs.Text = "验证码输入不正确";
            return;
        }

        string strPassword = txtPassword.Text.Trim();
        string strUsername = txtUsername.Text.Trim();


        Admin_Service admin = new Admin_Service();
        DataRow dr = admin.Login(strUsername, strPassword);

        if (dr != null)
        {
            // A matched row whose islogin is false means the account is barred from signing in.
            if (Convert.ToBoolean(dr["islogin"]))
            {
                //权限模块
                CookieEncrypt.SetEncryptedCookie("isSystemAdmin", dr["isSystemAdmin"].ToString());
                CookieEncrypt.SetEncryptedCookie("adminName", dr["adminName"].ToString());
                CookieEncrypt.SetEncryptedCookie(SystemLogin.Admin, dr["username"].ToString());
                // The cookies are set before this call because passing true ends the response
                // here.
                Response.Redirect("../DH/index.aspx", true);
            }
            else
            {
                labTs.Text = " 抱歉该用户已被禁止登录！";
            }
        }

        else
        {
            labTs.Text = " 用户名或密码错误 登录失败！";
        }
    }


}
