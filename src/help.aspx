<%@ Page Language="C#" MasterPageFile="~/first.Master" AutoEventWireup="true" CodeBehind="help.aspx.cs" Inherits="HelpDesk.WebForm17" %>
<asp:Content ID="Content1" ContentPlaceHolderID="cphMain" runat="server">
    <h1>Nápověda</h1>
    <p><b>Nahlášení požadavku:</b> na úvodní stránce zvolte Nahlásit požadavek, vyberte kategorii a podkategorii,
        vyplňte předmět a popis problému, zvolte prioritu (A nejvyšší až E nejnižší) a odešlete. Potvrzení přijde e-mailem.</p>
    <p><b>Moje požadavky:</b> požadavky, které jste založili nebo řešíte.</p>
    <p><b>Detail požadavku:</b> zakladatel jej může uzavřít a znovu otevřít, řešitel mění prioritu a předává jej
        jinému uživateli, administrátor jej převezme. Ostatní se mohou přihlásit k odběru řešení.
        Ke každému požadavku lze přidat komentář s přílohou a poslat odkaz kolegovi.</p>
    <p><b>Vyhledávání:</b> podle ID požadavku nebo podle textu v požadavcích a komentářích.</p>
</asp:Content>
