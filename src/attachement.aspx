<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="attachement.aspx.cs" Inherits="HelpDesk.attachement" %>
