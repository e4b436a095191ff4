/*
 * Lets a user whose id matches the session's answered-user value set a new user name and password.
 * Page_Load checks the query-string id against Session["answeredUser"] on the first request and
 * keeps it in ViewState. On postback, btnUpdate_Click runs Save, which reads that ViewState id, so
 * the first-request check must happen before any save. Save's numeric result decides whether the
 * page transfers to RPComplete.aspx or stays and shows a message.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI.HtmlControls;

using RecordDataService;

public class regsiter_RetrievePass : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected regsiter_RHead RHead;
    protected System.Web.UI.WebControls.TextBox txtt_user;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvt_user;
    protected System.Web.UI.WebControls.RegularExpressionValidator revtxtu_user;
    protected System.Web.UI.WebControls.TextBox txtt_pass;
    protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
    protected System.Web.UI.WebControls.TextBox txtt_pass2;
    protected System.Web.UI.WebControls.CompareValidator cbpass;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.HtmlControls.HtmlForm from1;
    protected regsiter_RFooter RFooter;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }

    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {

        // Only the first request is checked; postbacks rely on the id kept in ViewState rather
        // than rereading the query string.
        if (!IsPostBack)
        {
            
            // An empty id is rejected even when the session value is also missing, and any id that
            // differs from the session value sends the user back to RPUser.aspx with the query
            // string and form collections preserved.
            if (!string.IsNullOrEmpty(Request["id"]) && Request["id"] == (string)Session["answeredUser"])
            {
                this.ViewState["id"] = Request["id"];
            }
            else
            {
                Server.Transfer("RPUser.aspx", true);
            }
        }


    }

    /// <summary>
    /// 保存按钮事件
    /// </summary>
    protected void btnUpdate_Click(object sender, System.EventArgs e)
    {
        int save_result = Save();

        // Result 3 needs no handling here because Save has already shown its own message for that
        // case.
        if (save_result == 1)
        {
            Server.Transfer("RPComplete.aspx", true);
        }
        else if (save_result == 2)
        {
            StaticOper.MessagePop(this, "错误！保存失败");
        }
    }

    /// <summary>
    /// 保存
    /// </summary>
    /// <returns>返回值为1，操作成功；返回值为2，操作失败；返回值为3，服务器验证不通过</returns>
    private int Save()
    {
        // Lengths are checked on the raw text before PageValidate.InputText receives the same
        // limits, so oversized input gets a message with its count instead of being passed on.
        if (this.txtt_user.Text.Length > 50)
        {
            StaticOper.MessagePop(Page, "用户名最多只能填写50个字符！当前" + txtt_user.Text.Length + "字符");
            return 3;
        }
        if (this.txtt_pass.Text.Length > 100)
        {
            StaticOper.MessagePop(Page, "密码最多只能填写100个字符！当前" + txtt_pass.Text.Length + "字符");
            return 3;
        }


        string userName = PageValidate.InputText(txtt_user.Text, 50);
        string userPassword = PageValidate.InputText(txtt_pass.Text, 100);
        Admin_Service ObjAdmin_Service = new Admin_Service();
        string id = ViewState["id"].ToString();
        // A name that is already taken, checked together with the stored id, stops the save before
        // UpdateUserPass is called.
        if (ObjAdmin_Service.isExistUserName(userName, id))
        {
            StaticOper.MessagePop(Page, "用户名已存在，请重新填写！");
            return 3;
        }
        else
        {
            bool isSuccess = ObjAdmin_Service.UpdateUserPass(userPassword, userName, id);
            if (!isSuccess)
            {
                 StaticOper.MessagePop(Page, "重置密码失败！");
                return 3;
            }
            if (isSuccess)
                return 1;
            else
                return 2;
        }
    }
}
