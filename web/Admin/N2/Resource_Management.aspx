<%@ Page Language="C#" AutoEventWireup="true" Inherits="_Admin_N2_Resource_Management" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>资源管理</title></head>
<body>
<h1>资源管理</h1>
</body>
</html>
