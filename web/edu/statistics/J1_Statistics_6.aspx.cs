/*
 * Code-behind for a statistics page whose only logic hands each incoming request to an admin login
 * check.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Objects;

public partial class _edu_statistics_J1_Statistics_6 : System.Web.UI.Page {
    protected void Page_Load(object sender, EventArgs e) {
        // No IsPostBack test guards this, so the check runs on postbacks too.
        RecordDataService.SystemLogin.AdminNotLoginBack(Request);
    }
}
