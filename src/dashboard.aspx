<%@ Page Language="C#" Inherits="Dashboard" MasterPageFile="~/Site.master" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1>Dashboard</h1>
</asp:Content>
