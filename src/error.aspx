<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="error.aspx.cs" Inherits="HelpDesk.WebForm111" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title></title>
</head>
<body>
    <h1><asp:Literal ID="litError" runat="server" Text="Přístup k této stránce je zakázán." /></h1>
    <p><a href="default.aspx">Zpět na úvodní stránku</a></p>
</body>
</html>
