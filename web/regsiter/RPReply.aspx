<%@ Page Language="C#" AutoEventWireup="true" Inherits="regsiter_RPReply" %>
<%@ Register Src="RHead.ascx" TagName="RHead" TagPrefix="uc" %>
<%@ Register Src="RFooter.ascx" TagName="RFooter" TagPrefix="uc" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>密码提问</title></head>
<body>
<form id="from1" runat="server">
    <uc:RHead ID="RHead" runat="server" />
    <asp:Panel ID="PanelQuestion" runat="server">
        <p>密码提问：<asp:Label ID="litOldQuestion" runat="server" /></p>
        <p>回答：<asp:TextBox ID="txtOldAnswer" runat="server" />
            <asp:RequiredFieldValidator ID="rfvt_pass" runat="server" ControlToValidate="txtOldAnswer" ErrorMessage="请填写回答" ValidationGroup="Question" /></p>
        <p><asp:Button ID="btnSubmit" runat="server" Text="下一步" OnClick="btnSubmit_Click" ValidationGroup="Question" /></p>
    </asp:Panel>
    <asp:Panel ID="PanelUpdatePass" runat="server">
    <p>用户名：<asp:TextBox ID="txtt_user" runat="server" />
        <asp:RequiredFieldValidator ID="rfvt_user" runat="server" ControlToValidate="txtt_user" ErrorMessage="请填写用户名" ValidationGroup="Update" />
        <asp:RegularExpressionValidator ID="revtxtu_user" runat="server" ControlToValidate="txtt_user" ValidationExpression="\w+" ErrorMessage="用户名只能由字母、数字和下划线组成" ValidationGroup="Update" /></p>
    <p>密码：<asp:TextBox ID="txtt_pass" runat="server" TextMode="Password" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtt_pass" ErrorMessage="请填写密码" ValidationGroup="Update" /></p>
    <p>确认密码：<asp:TextBox ID="txtt_pass2" runat="server" TextMode="Password" />
        <asp:CompareValidator ID="cbpass" runat="server" ControlToValidate="txtt_pass2" ControlToCompare="txtt_pass" ErrorMessage="两次输入的密码不一致" ValidationGroup="Update" /></p>
        <p><asp:Button ID="btnUpdate" runat="server" Text="确定" OnClick="btnUpdate_Click" ValidationGroup="Update" /></p>
    </asp:Panel>
    <uc:RFooter ID="RFooter" runat="server" />
</form>
</body>
</html>
