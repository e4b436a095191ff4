<%@ Page Language="C#" AutoEventWireup="true" Inherits="RetrievePass_RPUser" %>
<%@ Register Src="RHead.ascx" TagName="RHead" TagPrefix="uc" %>
<%@ Register Src="RFooter.ascx" TagName="RFooter" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>找回密码</title></head>
<body>
<form id="from1" runat="server">
    <uc:RHead ID="RHead" runat="server" />
    <p>手机号码：<asp:TextBox ID="txtPhone" runat="server" />
        <asp:RequiredFieldValidator ID="rfvCustName" runat="server" ControlToValidate="txtPhone" ErrorMessage="请填写手机号码" /></p>
    <p><asp:Button ID="btnSubmit" runat="server" Text="下一步" OnClick="btnSubmit_Click" /></p>
    <uc:RFooter ID="RFooter" runat="server" />
</form>
</body>
</html>
