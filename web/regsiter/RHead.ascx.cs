/// <summary>
/// 注册页面的页头控件
/// </summary>
public class regsiter_RHead : System.Web.UI.UserControl
{
}
