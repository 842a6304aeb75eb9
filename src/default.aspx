<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="default.aspx.cs" Inherits="HelpDesk.WebForm11" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1>HelpDesk</h1>
    <p><a href="main.aspx">Nahlásit požadavek</a></p>
    <p><asp:HyperLink ID="hlLast" runat="server" NavigateUrl="~/last.aspx" Text="Poslední požadavky" /></p>
    <p><asp:HyperLink ID="hlAdmin" runat="server" NavigateUrl="~/admin/WebForm1.aspx" Text="Administrace" /></p>
    <h2>Oznámení</h2>
    <iframe src="ifr.aspx" width="100%" height="300"></iframe>
</asp:Content>
