<%@ Control Language="C#" AutoEventWireup="true" Inherits="regsiter_RFooter" %>
<p>教师档案管理系统</p>
