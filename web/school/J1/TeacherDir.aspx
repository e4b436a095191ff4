<%@ Page Language="C#" AutoEventWireup="true" Inherits="_school_J1_TeacherDir" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>教师目录</title></head>
<body>
<ul>
<% foreach (System.Data.DataRow row in new RecordDataService.Teacher_Service().getTeacherNodes(schoolid).Rows) { %>
    <li><%= HttpUtility.HtmlEncode(row["tb_name"]) %></li>
<% } %>
</ul>
</body>
</html>
