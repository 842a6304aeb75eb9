<%@ Page Language="C#" MasterPageFile="~/admin/admin.Master" AutoEventWireup="true" CodeBehind="WebForm1.aspx.cs" Inherits="HelpDesk.admin.WebForm1" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h1>Administrace</h1>
    <ul>
        <li><asp:HyperLink ID="hlNews" runat="server" NavigateUrl="~/admin/news.aspx" Text="Oznámení" /></li>
        <li><asp:HyperLink ID="hlPerson" runat="server" NavigateUrl="~/admin/WebForm13.aspx" Text="Příjemci všech požadavků" /></li>
        <li><asp:HyperLink ID="HlCategory" runat="server" NavigateUrl="~/admin/WebForm11.aspx" Text="Kategorie" /></li>
    </ul>
</asp:Content>
