<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ifr.aspx.cs" Inherits="HelpDesk.ifr" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Oznámení</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Literal ID="litNews" runat="server" />
    </form>
</body>
</html>
