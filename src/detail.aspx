<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="detail.aspx.cs" Inherits="HelpDesk.detail_aspx" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <p><asp:Literal ID="Literal1" runat="server" /></p>
    <asp:DataList ID="DataList1" runat="server" DataSourceID="dsDetails">
        <ItemTemplate>
            <h1>Požadavek č. <%# Eval("id") %>: <%# Server.HtmlEncode(Eval("subject").ToString()) %></h1>
            <table>
                <tr><td>Založen</td><td><%# Eval("established") %></td></tr>
                <tr><td>Zadavatel</td><td><%# Eval("submitter") %></td></tr>
                <tr><td>Kategorie</td><td><%# Server.HtmlEncode(Eval("cat").ToString()) %> / <%# Server.HtmlEncode(Eval("subcat").ToString()) %></td></tr>
                <tr><td>Priorita</td><td><%# Eval("priority") %></td></tr>
                <tr><td>Stav</td><td><%# Eval("vstate") %></td></tr>
                <tr><td>Řešitel</td><td><%# Server.HtmlEncode(Eval("resitel").ToString()) %></td></tr>
            </table>
            <p><%# Server.HtmlEncode(Eval("msg").ToString()) %></p>
        </ItemTemplate>
    </asp:DataList>
    <p>
        <asp:Button ID="btnInfo" runat="server" OnClick="btnInfo_Click" />
        <asp:Button ID="btnComment" runat="server" Text="Přidat komentář" />
        <asp:Button ID="btnSend" runat="server" Text="Odeslat odkaz" />
        <asp:Button ID="btnClose" runat="server" Visible="false" OnClick="btnClose_Click" />
    </p>
    <p>
        <asp:TextBox ID="txtGive" runat="server" Visible="false" />
        <asp:Button ID="btnGive" runat="server" Visible="false" Text="Předat požadavek" OnClick="btnGive_Click" />
        <asp:DropDownList ID="ddlPriority" runat="server" Visible="false">
            <asp:ListItem>A</asp:ListItem>
            <asp:ListItem>B</asp:ListItem>
            <asp:ListItem>C</asp:ListItem>
            <asp:ListItem>D</asp:ListItem>
            <asp:ListItem>E</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnPriority" runat="server" Visible="false" Text="Změnit prioritu" OnClick="btnPriority_Click" />
    </p>
    <h2>Komentáře</h2>
    <p><a href="new.aspx?ID=<%= incidentid %>">Komentáře a přílohy</a></p>
    <asp:DataList ID="dlComments" runat="server" DataSourceID="dsComments">
        <ItemTemplate><b><%# Eval("name") %></b> (<%# Eval("cas") %>): <%# Server.HtmlEncode(Eval("comment").ToString()) %></ItemTemplate>
    </asp:DataList>
    <h2>Historie</h2>
    <asp:DataList ID="DataList2" runat="server" DataSourceID="dsHistory">
        <ItemTemplate><%# Eval("cas") %> <%# Eval("name") %>: <%# Server.HtmlEncode(Eval("akce").ToString()) %></ItemTemplate>
    </asp:DataList>
    <asp:SqlDataSource ID="dsDetails" runat="server" ConnectionString="<%$ ConnectionStrings:HelpDesk %>"
        SelectCommand="SELECT * FROM hd_incidents WHERE id=@id">
        <SelectParameters><asp:QueryStringParameter Name="id" QueryStringField="ID" /></SelectParameters>
    </asp:SqlDataSource>
    <asp:SqlDataSource ID="dsComments" runat="server" ConnectionString="<%$ ConnectionStrings:HelpDesk %>"
        SelectCommand="SELECT * FROM hd_comments WHERE incidentid=@incidentid ORDER BY id">
        <SelectParameters><asp:QueryStringParameter Name="incidentid" QueryStringField="ID" /></SelectParameters>
    </asp:SqlDataSource>
    <asp:SqlDataSource ID="dsHistory" runat="server" EnableViewState="false" ConnectionString="<%$ ConnectionStrings:HelpDesk %>"
        SelectCommand="SELECT * FROM hd_history WHERE incidentid=@incidentid AND akceid<>@akceid ORDER BY id">
        <SelectParameters><asp:QueryStringParameter Name="incidentid" QueryStringField="ID" /></SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
