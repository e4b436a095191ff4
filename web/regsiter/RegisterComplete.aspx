<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Register Src="RHead.ascx" TagName="RHead" TagPrefix="uc" %>
<%@ Register Src="RFooter.ascx" TagName="RFooter" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>注册完成</title></head>
<body>
<form id="from1" runat="server">
    <uc:RHead ID="RHead" runat="server" />
    <p>注册完成，请<a href="../login/SysLogin.aspx">登录</a>。</p>
    <uc:RFooter ID="RFooter" runat="server" />
</form>
</body>
</html>
