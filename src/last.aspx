<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="last.aspx.cs" Inherits="HelpDesk.last_aspx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1><asp:Literal ID="Literal1" runat="server" /></h1>
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false">
        <Columns>
            <asp:HyperLinkField DataTextField="id" DataNavigateUrlFields="id" DataNavigateUrlFormatString="~/detail.aspx?ID={0}" HeaderText="ID" />
            <asp:BoundField DataField="subject" HeaderText="Předmět" />
            <asp:BoundField DataField="established" HeaderText="Založen" />
            <asp:BoundField DataField="submitter" HeaderText="Zadavatel" />
            <asp:BoundField DataField="priority" HeaderText="Priorita" />
            <asp:BoundField DataField="vstate" HeaderText="Stav" />
            <asp:BoundField DataField="resitel" HeaderText="Řešitel" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:HelpDesk %>"
        SelectCommand="SELECT id, subject, established, submitter, priority, vstate, resitel FROM hd_incidents ORDER BY id DESC" />
    <p><asp:Button ID="btnNew" runat="server" Text="Nový požadavek" PostBackUrl="~/main.aspx" /></p>
</asp:Content>
