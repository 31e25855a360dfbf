<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="Mivolor.VMS.Web.Default" %>
<asp:Content ContentPlaceHolderID="HeadContent" runat="server">
    <script type="text/javascript" src="/Scripts/Default.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:HiddenField ID="hiddenCellCount" runat="server" ClientIDMode="Static" />
    <asp:PlaceHolder ID="placeHolder" runat="server" />
</asp:Content>
