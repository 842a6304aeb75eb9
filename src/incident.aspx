<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="incident.aspx.cs" Inherits="HelpDesk.WebForm13" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1>Odeslání odkazu na požadavek</h1>
    <p><asp:HyperLink ID="HyperLink1" runat="server" /></p>
    <p><asp:Literal ID="litError" runat="server" /></p>
    <asp:Literal ID="Literal1" runat="server" /><br />
    <asp:TextBox ID="txtComment" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /><br />
    <asp:Literal ID="Literal2" runat="server" />
    <asp:TextBox ID="txtNames" runat="server" />
    <asp:Button ID="btnCheck" runat="server" Text="Vyhledat" OnClick="btnCheck_Click" /><br />
    <asp:Literal ID="Literal3" runat="server" /><br />
    <asp:ListBox ID="lbNames" runat="server" Rows="8" AutoPostBack="true" OnSelectedIndexChanged="lbNames_SelectedIndexChanged" /><br />
    <asp:TextBox ID="txtAddress" runat="server" ReadOnly="true" />
    <asp:Button ID="btnSend" runat="server" Text="Odeslat" Enabled="false" OnClick="btnSend_Click" />
</asp:Content>
