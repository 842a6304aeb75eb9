<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="new.aspx.cs" Inherits="HelpDesk.WebForm18" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1>Komentáře a přílohy</h1>
    <p><asp:HyperLink ID="hlInc" runat="server" /></p>
    <asp:DetailsView ID="DetailsView1" runat="server" DataSourceID="dsDetails" AllowPaging="true" AutoGenerateRows="false" EmptyDataText="Žádné komentáře.">
        <Fields>
            <asp:BoundField DataField="name" HeaderText="Autor" />
            <asp:BoundField DataField="cas" HeaderText="Čas" />
            <asp:BoundField DataField="comment" HeaderText="Komentář" />
        </Fields>
    </asp:DetailsView>
    <asp:SqlDataSource ID="dsDetails" runat="server" ConnectionString="<%$ ConnectionStrings:HelpDesk %>"
        SelectCommand="SELECT name, cas, comment FROM hd_comments WHERE incidentid=@incidentid ORDER BY id">
        <SelectParameters><asp:QueryStringParameter Name="incidentid" QueryStringField="ID" /></SelectParameters>
    </asp:SqlDataSource>
    <h2><asp:Literal ID="litAttachment" runat="server" Text="Přílohy" /></h2>
    <asp:Repeater ID="rptAttachment" runat="server" DataSourceID="dsAttachments">
        <ItemTemplate><a href="attachement.aspx?id=<%# Eval("id") %>"><%# Server.HtmlEncode(Eval("filename").ToString()) %></a><br /></ItemTemplate>
    </asp:Repeater>
    <asp:SqlDataSource ID="dsAttachments" runat="server" ConnectionString="<%$ ConnectionStrings:HelpDesk %>"
        SelectCommand="SELECT id, filename FROM hd_attachments WHERE incidentid=@incidentid ORDER BY id">
        <SelectParameters><asp:QueryStringParameter Name="incidentid" QueryStringField="ID" /></SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
