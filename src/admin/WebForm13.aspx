<%@ Page Language="C#" MasterPageFile="~/admin/admin.Master" AutoEventWireup="true" CodeBehind="WebForm13.aspx.cs" Inherits="HelpDesk.admin.WebForm13" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h1>Příjemci všech požadavků</h1>
    <p><asp:Literal ID="Literal1" runat="server" /></p>
    Část přihlašovacího jména: <asp:TextBox ID="txtNames" runat="server" />
    <asp:Button ID="btnCheck" runat="server" Text="Vyhledat" OnClick="btnCheck_Click" /><br />
    <asp:ListBox ID="lbNames" runat="server" Rows="8" AutoPostBack="true" OnSelectedIndexChanged="lbNames_SelectedIndexChanged" /><br />
    Příjemce: <asp:TextBox ID="txtAddress" runat="server" ReadOnly="true" />
    <asp:Button ID="btnSend" runat="server" Text="Odeslat" Enabled="false" OnClick="btnSend_Click" />
</asp:Content>
