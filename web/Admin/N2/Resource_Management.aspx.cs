/*
 * Admin page code-behind whose load handler only hands the current request to an admin login
 * check.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RecordDataService;

public partial class _Admin_N2_Resource_Management : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on every load, postbacks included, because nothing checks IsPostBack.
        SystemLogin.AdminNotLoginBack(Request);
    }
}
