<%@ Page Language="C#" AutoEventWireup="true" Inherits="_edu_statistics_App_Code_J1_Statistics_2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>学校年度学期统计</title></head>
<body>
<form id="form1" runat="server">
    <asp:GridView ID="GridView1" runat="server" DataSourceID="ObjectDataSource2" />
    <asp:ObjectDataSource ID="ObjectDataSource2" runat="server" TypeName="RecordDataService.TeacherPerformance_Service" SelectMethod="getStatistics_2">
        <SelectParameters>
            <asp:QueryStringParameter Name="school" QueryStringField="school" Type="String" DefaultValue="" ConvertEmptyStringToNull="false" />
        </SelectParameters>
    </asp:ObjectDataSource>
</form>
</body>
</html>
