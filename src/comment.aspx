<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="comment.aspx.cs" Inherits="HelpDesk.comment" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1>Přidání komentáře</h1>
    <p><asp:HyperLink ID="hlDetail" runat="server" /></p>
    <p><asp:Literal ID="litError" runat="server" /></p>
    <asp:TextBox ID="txtComment" runat="server" TextMode="MultiLine" Rows="8" Columns="60" /><br />
    <asp:Literal ID="litPrilohy" runat="server" Text="Příloha: " />
    <input type="file" id="soubor" runat="server" /><br />
    <asp:Button ID="btnAkce" runat="server" Text="Uložit komentář" OnClick="btnAkce_Click" />
    <asp:Literal ID="Literal1" runat="server" />
</asp:Content>
