public partial class login_SysLogin
{
    protected System.Web.UI.WebControls.TextBox txtUsername;
    protected System.Web.UI.WebControls.TextBox txtPassword;
    protected System.Web.UI.WebControls.TextBox txtValidCode;
    protected System.Web.UI.WebControls.Label labTs;
    protected System.Web.UI.WebControls.ImageButton btn_sumbit;
}
