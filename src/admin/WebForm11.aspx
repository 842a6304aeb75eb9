<%@ Page Language="C#" MasterPageFile="~/admin/admin.Master" AutoEventWireup="true" CodeBehind="WebForm11.aspx.cs" Inherits="HelpDesk.admin.WebForm11" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h1>Kategorie</h1>
    <asp:TextBox ID="txtAdd" runat="server" />
    <asp:Button ID="btnAdd" runat="server" Text="Přidat" OnClick="btnAdd_Click" /><br />
    <asp:ListBox ID="lbCat" runat="server" Rows="8" AutoPostBack="true" DataSourceID="dsCat" DataTextField="catname" DataValueField="catid" OnSelectedIndexChanged="lbCat_SelectedIndexChanged" /><br />
    <asp:Button ID="btnRemove" runat="server" Text="Odebrat" OnClick="btnRemove_Click" />
    <asp:Button ID="btnClear" runat="server" Text="Vyčistit" OnClick="btnClear_Click" />
    <asp:Button ID="btnCat" runat="server" Text="Uložit kategorie" OnClick="btnCat_Click" />
    <h2>Podkategorie vybrané kategorie</h2>
    <asp:TextBox ID="txtSubAdd" runat="server" />
    <asp:Button ID="btnSubAdd" runat="server" Text="Přidat" OnClick="btnSubAdd_Click" /><br />
    <asp:SqlDataSource ID="dsCat" runat="server" ConnectionString="<%$ ConnectionStrings:HelpDesk %>"
        SelectCommand="SELECT catname, catid FROM hd_category WHERE catlevel=0" />
    <asp:ListBox ID="lbSubcat" runat="server" Rows="8" /><br />
    <asp:Button ID="btnSubRemove" runat="server" Text="Odebrat" OnClick="btnSubRemove_Click" />
    <asp:Button ID="btnSubClear" runat="server" Text="Vyčistit" OnClick="btnSubClear_Click" />
    <asp:Button ID="btnSave" runat="server" Text="Uložit podkategorie" OnClick="btnSave_Click" />
</asp:Content>
