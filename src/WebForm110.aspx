<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WebForm110.aspx.cs" Inherits="HelpDesk.WebForm110" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title></title>
</head>
<body>
    <h1><asp:Literal ID="litError" runat="server" Text="Při zpracování požadavku došlo k chybě." /></h1>
    <p><a href="default.aspx">Zpět na úvodní stránku</a></p>
</body>
</html>
