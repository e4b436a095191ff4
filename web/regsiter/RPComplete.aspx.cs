/*
 * ASP.NET code-behind page class whose Page_Load handler does no work on any request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class regsiter_RPComplete : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }

}
