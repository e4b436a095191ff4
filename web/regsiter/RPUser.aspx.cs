/*
 * Password-retrieval page: on submit, it looks up an account by the entered phone number and
 * forwards to the reply page with that account's username, or pops up a message when none matches.
 */
using System;
using System.Data;

public class RetrievePass_RPUser : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected regsiter_RHead RHead;
    protected System.Web.UI.WebControls.RequiredFieldValidator rfvCustName;
    protected System.Web.UI.WebControls.TextBox txtPhone;
    protected System.Web.UI.WebControls.Button btnSubmit;
    protected System.Web.UI.HtmlControls.HtmlForm from1;
    protected regsiter_RFooter RFooter;

    protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)Context.Profile; } }
    protected System.Web.HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // The trimmed input goes through InputText with a limit of 50 before it is used in the
        // lookup.
        string strPhone = RecordDataService.PageValidate.InputText(txtPhone.Text.Trim(), 50);

        RecordDataService.Admin_Service admin_Service = new RecordDataService.Admin_Service();
        DataRow model = admin_Service.GetPhoneModel(strPhone);
        if (model != null)
        {
            // Server.Transfer with true keeps the form and query data, and the row's username
            // becomes the id parameter.
            Server.Transfer(String.Format("RPReply.aspx?id={0}", model["username"]),true);
        }
        else
        {
            // A null row means no account matched the number.
            RecordDataService.StaticOper.MessagePop(this,"手机号码没有对应的账号！");
        }
    }

    public RetrievePass_RPUser()
    {
    }
}
