<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="$safeitemname$.aspx.cs" Inherits="$rootnamespace$.$safeitemname$" %>
<html>
<head runat="server"><title>$safeitemname$</title></head>
<body>
  <form id="form1" runat="server">
    <asp:TextBox ID="Expression" runat="server" Columns="60" />
    <asp:Button ID="Show" runat="server" Text="Show" />
    <asp:GridView ID="Grid" runat="server" AllowPaging="true" PageSize="10" OnPageIndexChanging="Grid_PageIndexChanging" />
  </form>
</body>
</html>
