<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="search.aspx.cs" Inherits="HelpDesk.WebForm14" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1>Vyhledávání</h1>
    <p>
        <asp:Literal ID="Literal1" runat="server" Text="ID požadavku: " />
        <asp:TextBox ID="txtId" runat="server" />
        <asp:Button ID="btnId" runat="server" Text="Otevřít" OnClick="btnId_Click" />
    </p>
    <p>
        <asp:Literal ID="Literal2" runat="server" Text="Hledaný text: " />
        <asp:TextBox ID="txtString" runat="server" />
        <asp:CheckBox ID="chbInc" runat="server" Text="v požadavcích" Checked="true" />
        <asp:CheckBox ID="chbComments" runat="server" Text="v komentářích" />
        <asp:Button ID="btnSearch" runat="server" Text="Hledat" OnClick="btnSearch_Click" />
        <asp:Button ID="Button2" runat="server" Text="Nové hledání" PostBackUrl="~/search.aspx" />
    </p>
    <asp:Literal ID="Literal3" runat="server" />
</asp:Content>
