/*
 * Runs the security-question step of password recovery. Page_Load reads the account named by the
 * id query value, keeps that id in ViewState and shows the account's question. btnSubmit_Click
 * reads the same row again and compares the typed answer with the stored one. On a match it puts
 * the username in Session and transfers to RetrievePass.aspx. btnUpdate_Click relies on Save,
 * which checks input lengths and writes the new password only when the ViewState id equals that
 * Session value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Web.SessionState;

using RecordDataService;
using DataAccessHelper;
using System.Data;

public partial class regsiter_RPReply : System.Web.UI.Page
{
    protected regsiter_RHead RHead;
    protected Label litOldQuestion;
    protected TextBox txtOldAnswer;
    protected RequiredFieldValidator rfvt_pass;
    protected Button btnSubmit;
    protected Panel PanelQuestion;
    protected TextBox txtt_user;
    protected RequiredFieldValidator rfvt_user;
    protected RegularExpressionValidator revtxtu_user;
    protected TextBox txtt_pass;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected TextBox txtt_pass2;
    protected CompareValidator cbpass;
    protected Button btnUpdate;
    protected Panel PanelUpdatePass;
    protected HtmlForm from1;
    protected regsiter_RFooter RFooter;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // With no id there is no account to ask about, so the user goes back to RPUser.aspx;
            // the true argument keeps the form and query values.
            if (!string.IsNullOrEmpty(Request["id"]))
            {
                Admin_Service admin_Service = new Admin_Service();
                string gid = Request["id"];
                // Postbacks skip this branch, so the id is kept here for the button handlers to
                // use.
                this.ViewState["gid"] = gid;

                DataRow dr = admin_Service.SelectItem(gid, "username,phone,answer,question");
                if (dr == null)
                {
                    // Server.Transfer ends this page's processing, so a null row is never read
                    // below.
                    Server.Transfer("RPUser.aspx", true);
                }
                this.litOldQuestion.Text = dr["question"].ToString();
            }
            else
            {
                Server.Transfer("RPUser.aspx", true);
            }
        }
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        Admin_Service admin_Service = new Admin_Service();
        // The row is read again instead of being kept from Page_Load, so this depends on the gid
        // saved in ViewState.
        DataRow dr = admin_Service.SelectItem(this.ViewState["gid"].ToString(), "username,phone,answer,question");

        string inputOldAnswer=this.txtOldAnswer.Text;
        // This is an exact, case-sensitive string match; a stored "Blue" does not match "blue".
        if(inputOldAnswer==dr["answer"].ToString())
        {
            // Only the account whose question was answered may have its password set again.
            Session["answeredUser"] = dr["username"].ToString();
            Server.Transfer(string.Format("RetrievePass.aspx?id={0}", dr["username"]), true);
        }
        else
        {
            StaticOper.MessagePop(this, "密码提问失败！");
        }
    }

    /// <summary>
    /// 点击【确定】按钮   保存用户的修改
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        int res = Save();
        // A result of 3 means Save has already shown its own message, so nothing more is shown
        // here.
        if (res == 1)
        {
            StaticOper.MessagePop(this, "保存成功！");
        }
        else if(res==2)
        {
            StaticOper.MessagePop(this, "错误！保存失败");
        }
    }

    #region 保存


    private int Save()
    {
        // Over-long input returns 3 before any cleaning or database update.
        if (txtt_user.Text.Length > 50)
        {
            RecordDataService.StaticOper.MessagePop(this.Page, "用户名最多只能填写50个字符！当前" + txtt_user.Text.Length + "字符");
            return 3;
        }
        if (txtt_pass.Text.Length > 100)
        {
            RecordDataService.StaticOper.MessagePop(this.Page, "密码最多只能填写100个字符！当前" + txtt_pass.Text.Length + "字符");
            return 3;
        }

        //保存用户的输入
        string t_user = RecordDataService.PageValidate.InputText(txtt_user.Text, 50);
        string t_pass = RecordDataService.PageValidate.InputText(txtt_pass.Text, 100);

        Admin_Service admin_Service = new Admin_Service();

        // The && short-circuits, so UpdateUserPass runs only when the ViewState id equals the
        // username that btnSubmit_Click stored in Session.
        bool res = this.ViewState["gid"].Equals(Session["answeredUser"]) && admin_Service.UpdateUserPass(t_pass, t_user, this.ViewState["gid"]);
        if (!res)
        {
            StaticOper.MessagePop(this.Page, "修改密码失败！");
            return 3;
        }
        else
        {
            if(res==false)
            {
                return 2;
            }
        }
        return 1;
    }
    #endregion
}
