<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="myincidents.aspx.cs" Inherits="HelpDesk.WebForm19" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1>Moje požadavky</h1>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="dsMy" AutoGenerateColumns="false">
        <Columns>
            <asp:HyperLinkField DataTextField="id" DataNavigateUrlFields="id" DataNavigateUrlFormatString="~/detail.aspx?ID={0}" HeaderText="ID" />
            <asp:BoundField DataField="subject" HeaderText="Předmět" />
            <asp:BoundField DataField="established" HeaderText="Založen" />
            <asp:BoundField DataField="submitter" HeaderText="Zadavatel" />
            <asp:BoundField DataField="priority" HeaderText="Priorita" />
            <asp:BoundField DataField="state" HeaderText="Stav" />
            <asp:BoundField DataField="resitel" HeaderText="Řešitel" />
            <asp:BoundField DataField="subcat" HeaderText="Podkategorie" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="dsMy" runat="server" />
</asp:Content>
