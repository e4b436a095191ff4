<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>管理首页</title></head>
<body>
<ul>
    <li><a href="../Admin/N2/Resource_Management.aspx">资源管理</a></li>
    <li><a href="../edu/statistics/J1_Statistics_2.aspx">学校年度学期统计</a></li>
    <li><a href="../edu/statistics/J1_Statistics_5.aspx">统计 5</a></li>
    <li><a href="../edu/statistics/J1_Statistics_6.aspx">统计 6</a></li>
</ul>
</body>
</html>
