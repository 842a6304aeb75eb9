<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="main.aspx.cs" Inherits="HelpDesk.WebForm15" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1>Nahlášení požadavku</h1>
    <p><asp:Literal ID="litError" runat="server" /></p>
    <table>
        <tr>
            <td><asp:Literal ID="litCat" runat="server" /></td>
            <td><asp:DropDownList ID="ddlCat" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCat_SelectedIndexChanged" /></td>
        </tr>
        <tr>
            <td><asp:Literal ID="litSubcat" runat="server" /></td>
            <td><asp:DropDownList ID="ddlSubCat" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Literal ID="litSubject" runat="server" /></td>
            <td>
                <asp:TextBox ID="txtSubject" runat="server" Columns="60" />
                <asp:RequiredFieldValidator ID="valSubject" runat="server" ControlToValidate="txtSubject" ErrorMessage="Zadejte předmět." />
            </td>
        </tr>
        <tr>
            <td><asp:Literal ID="litMessage" runat="server" /></td>
            <td>
                <asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="8" Columns="60" />
                <asp:RequiredFieldValidator ID="valMessage" runat="server" ControlToValidate="txtMessage" ErrorMessage="Popište problém." />
            </td>
        </tr>
        <tr>
            <td><asp:Literal ID="litPriorita" runat="server" Text="Priorita" /></td>
            <td>
                <asp:RadioButton ID="rbPrioritaA" runat="server" GroupName="priorita" Text="A" />
                <asp:RadioButton ID="rbPrioritaB" runat="server" GroupName="priorita" Text="B" />
                <asp:RadioButton ID="rbPrioritaC" runat="server" GroupName="priorita" Text="C" Checked="true" />
                <asp:RadioButton ID="rbPrioritaD" runat="server" GroupName="priorita" Text="D" />
                <asp:RadioButton ID="rbPrioritaE" runat="server" GroupName="priorita" Text="E" />
            </td>
        </tr>
    </table>
    <asp:Button ID="btnSend" runat="server" Text="Odeslat" PostBackUrl="~/last.aspx" />
</asp:Content>
