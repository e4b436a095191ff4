<%@ Page Language="C#" AutoEventWireup="true" Inherits="Project25175.Register" %>
<%@ Register Src="RHead.ascx" TagName="RHead" TagPrefix="uc" %>
<%@ Register Src="RFooter.ascx" TagName="RFooter" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>授权注册</title></head>
<body>
<form id="from1" runat="server">
    <uc:RHead ID="RHead" runat="server" />
    <p>客户名称：<asp:TextBox ID="TxtCustName" runat="server" />
        <asp:RequiredFieldValidator ID="rfvCustName" runat="server" ControlToValidate="TxtCustName" ErrorMessage="请填写客户名称" /></p>
    <p>联系人：<asp:TextBox ID="TxtContacts" runat="server" />
        <asp:RequiredFieldValidator ID="rfvTxtContacts" runat="server" ControlToValidate="TxtContacts" ErrorMessage="请填写联系人" /></p>
    <p>QQ：<asp:TextBox ID="TxtQQ" runat="server" />
        <asp:RequiredFieldValidator ID="rfvQQ" runat="server" ControlToValidate="TxtQQ" ErrorMessage="请填写QQ" /></p>
    <p>电话：<asp:TextBox ID="TxtTelePhone" runat="server" />
        <asp:RequiredFieldValidator ID="rfvTxtTelePhone" runat="server" ControlToValidate="TxtTelePhone" ErrorMessage="请填写电话" /></p>
    <p>电子邮件：<asp:TextBox ID="TxtEmail" runat="server" />
        <asp:RequiredFieldValidator ID="rfvTxtEmail" runat="server" ControlToValidate="TxtEmail" ErrorMessage="请填写电子邮件" /></p>
    <p>用户名：<asp:TextBox ID="txtt_user" runat="server" />
        <asp:RequiredFieldValidator ID="rfvt_user" runat="server" ControlToValidate="txtt_user" ErrorMessage="请填写用户名" />
        <asp:RegularExpressionValidator ID="revtxtu_user" runat="server" ControlToValidate="txtt_user" ValidationExpression="\w+" ErrorMessage="用户名只能由字母、数字和下划线组成" /></p>
    <p>密码：<asp:TextBox ID="txtt_pass" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="rfvt_pass" runat="server" ControlToValidate="txtt_pass" ErrorMessage="请填写密码" /></p>
    <p>确认密码：<asp:TextBox ID="txtt_pass2" runat="server" TextMode="Password" />
        <asp:CompareValidator ID="cbpass" runat="server" ControlToValidate="txtt_pass2" ControlToCompare="txtt_pass" ErrorMessage="两次输入的密码不一致" /></p>
    <p>密码提问：<asp:TextBox ID="txtNewQuestion" runat="server" />
        <asp:RequiredFieldValidator ID="rfvNewQuestion" runat="server" ControlToValidate="txtNewQuestion" ErrorMessage="请填写密码提问" /></p>
    <p>回答：<asp:TextBox ID="txtNewAnswer" runat="server" />
        <asp:RequiredFieldValidator ID="rfvNewAnswer" runat="server" ControlToValidate="txtNewAnswer" ErrorMessage="请填写回答" /></p>
    <p><asp:Button ID="btnSubmit" runat="server" Text="注册" OnClick="btnSubmit_Click" /></p>
    <uc:RFooter ID="RFooter" runat="server" />
</form>
</body>
</html>
