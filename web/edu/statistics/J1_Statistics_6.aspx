<%@ Page Language="C#" AutoEventWireup="true" Inherits="_edu_statistics_J1_Statistics_6" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>统计 6</title></head>
<body>
<h1>统计 6</h1>
</body>
</html>
