<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="400.aspx.cs" Inherits="HelpDesk.error404" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title></title>
</head>
<body>
    <h1><asp:Literal ID="litError" runat="server" Text="Stránka nebyla nalezena." /></h1>
    <p><a href="default.aspx">Zpět na úvodní stránku</a></p>
</body>
</html>
