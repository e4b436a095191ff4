<%@ Page Language="C#" AutoEventWireup="true" Inherits="login_Login" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学校用户登录</title></head>
<body>
<form id="form1" runat="server">
    <p>用户名：<asp:TextBox ID="txtUsername" runat="server" /></p>
    <p>密码：<asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
    <p><asp:Button ID="btnLogin" runat="server" Text="登录" OnClick="btnLogin_Click" /></p>
    <p><asp:Label ID="labTs" runat="server" /></p>
</form>
</body>
</html>
