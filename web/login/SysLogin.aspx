<%@ Page Language="C#" AutoEventWireup="true" Inherits="login_SysLogin" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>系统管理员登录</title></head>
<body>
<form id="form1" runat="server">
    <p>用户名：<asp:TextBox ID="txtUsername" runat="server" /></p>
    <p>密码：<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
    <p>验证码：<asp:TextBox ID="txtValidCode" runat="server" /> <img src="CheckCode.aspx" alt="验证码" /></p>
    <p><asp:ImageButton ID="btn_sumbit" runat="server" ImageUrl="~/images/blank.gif" AlternateText="登录" OnClick="btn_sumbit_Click" /></p>
    <p><asp:Label ID="labTs" runat="server" /></p>
</form>
</body>
</html>
