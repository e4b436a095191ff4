/// <summary>
/// User control exposing the request's profile and application through typed properties; its load
/// handler does nothing.
/// </summary>
public class regsiter_RFooter : System.Web.UI.UserControl
{
    protected System.Web.Profile.DefaultProfile Profile
    {
        // The cast throws if the profile isn't a DefaultProfile.
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }
    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        { return this.Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
    }
}
