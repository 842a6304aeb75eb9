<%@ Page Language="C#" MasterPageFile="~/admin/admin.Master" AutoEventWireup="true" CodeBehind="WebForm14.aspx.cs" Inherits="HelpDesk.admin.WebForm14" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h1>Přidání oznámení</h1>
    Nadpis: <asp:TextBox ID="txtSubject" runat="server" />
    <asp:RequiredFieldValidator ID="valSubject" runat="server" ControlToValidate="txtSubject" ErrorMessage="Zadejte nadpis." /><br />
    Text:<br />
    <asp:TextBox ID="txtMsg" runat="server" TextMode="MultiLine" Rows="6" Columns="60" />
    <asp:RequiredFieldValidator ID="valMsg" runat="server" ControlToValidate="txtMsg" ErrorMessage="Zadejte text." /><br />
    <asp:Literal ID="litFrom" runat="server" Text="Od: " />
    <asp:TextBox ID="txtFrom" runat="server" />
    <asp:Button ID="btnFrom" runat="server" CausesValidation="false" OnClick="btnFrom_Click" />
    <asp:Calendar ID="calFrom" runat="server" Visible="false" OnSelectionChanged="calFrom_SelectionChanged" /><br />
    <asp:Literal ID="litTo" runat="server" Text="Do: " />
    <asp:TextBox ID="txtTo" runat="server" />
    <asp:Button ID="btnTo" runat="server" CausesValidation="false" OnClick="btnTo_Click" />
    <asp:Calendar ID="calTo" runat="server" Visible="false" OnSelectionChanged="calTo_SelectionChanged" /><br />
    <asp:Button ID="btnSend" runat="server" Text="Uložit" OnClick="btnSend_Click" />
</asp:Content>
