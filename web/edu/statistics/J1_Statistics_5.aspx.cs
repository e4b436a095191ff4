/*
 * Code-behind for a page whose only server logic hands the current request to
 * SystemLogin.AdminNotLoginBack when the page loads.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;
public partial class _edu_statistics_J1_Statistics_5 : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Not guarded by IsPostBack, so this call runs on postbacks as well as on the first
        // request.
        RecordDataService.SystemLogin.AdminNotLoginBack(this.Request);
    }
}
