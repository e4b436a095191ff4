<%@ Page Language="C#" AutoEventWireup="true" Inherits="regsiter_RetrievePass" %>
<%@ Register Src="RHead.ascx" TagName="RHead" TagPrefix="uc" %>
<%@ Register Src="RFooter.ascx" TagName="RFooter" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>重设用户名和密码</title></head>
<body>
<form id="from1" runat="server">
    <uc:RHead ID="RHead" runat="server" />
    <p>用户名：<asp:TextBox ID="txtt_user" runat="server" />
        <asp:RequiredFieldValidator ID="rfvt_user" runat="server" ControlToValidate="txtt_user" ErrorMessage="请填写用户名" />
        <asp:RegularExpressionValidator ID="revtxtu_user" runat="server" ControlToValidate="txtt_user" ValidationExpression="\w+" ErrorMessage="用户名只能由字母、数字和下划线组成" /></p>
    <p>密码：<asp:TextBox ID="txtt_pass" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtt_pass" ErrorMessage="请填写密码" /></p>
    <p>确认密码：<asp:TextBox ID="txtt_pass2" runat="server" TextMode="Password" />
        <asp:CompareValidator ID="cbpass" runat="server" ControlToValidate="txtt_pass2" ControlToCompare="txtt_pass" ErrorMessage="两次输入的密码不一致" /></p>
    <p><asp:Button ID="btnUpdate" runat="server" Text="确定" OnClick="btnUpdate_Click" /></p>
    <uc:RFooter ID="RFooter" runat="server" />
</form>
</body>
</html>
