/*
 * Code-behind page whose only logic runs on load, passing each request to
 * RecordDataService.SystemLogin.AdminNotLoginBack, plus typed accessors over the current
 * HttpContext.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class _edu_statistics_App_Code_J1_Statistics_2 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.ObjectDataSource ObjectDataSource2;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every load, postbacks included, because there is no IsPostBack check.
        RecordDataService.SystemLogin.AdminNotLoginBack(Request);
    }

    #region 原生属性
    /// <summary>
    /// Casts on each read, so a non-DefaultProfile profile throws InvalidCastException.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }
    protected System.Web.HttpApplication ApplicationInstance
    {
        get { return this.Context.ApplicationInstance; }
    }
    #endregion

}
