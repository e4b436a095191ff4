<%@ Page Language="C#" AutoEventWireup="true" Inherits="_edu_statistics_J1_Statistics_5" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>统计 5</title></head>
<body>
<h1>统计 5</h1>
</body>
</html>
