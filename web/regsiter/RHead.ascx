<%@ Control Language="C#" AutoEventWireup="true" Inherits="regsiter_RHead" %>
<h1>教师档案管理系统</h1>
