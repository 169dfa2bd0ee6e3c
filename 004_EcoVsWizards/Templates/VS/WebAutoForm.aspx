<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="$safeitemname$.aspx.cs" Inherits="$rootnamespace$.$safeitemname$" %>
<html>
<head runat="server"><title>$safeitemname$</title></head>
<body>
  <form id="form1" runat="server">
    <asp:DetailsView ID="Details" runat="server" AutoGenerateRows="true" />
  </form>
</body>
</html>
