<%@ Page Language="C#" AutoEventWireup="true" Inherits="regsiter_RPComplete" %>
<%@ Register Src="RHead.ascx" TagName="RHead" TagPrefix="uc" %>
<%@ Register Src="RFooter.ascx" TagName="RFooter" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>找回密码完成</title></head>
<body>
<form id="from1" runat="server">
    <uc:RHead ID="RHead" runat="server" />
    <p>密码已重设，请<a href="../login/SysLogin.aspx">登录</a>。</p>
    <uc:RFooter ID="RFooter" runat="server" />
</form>
</body>
</html>
