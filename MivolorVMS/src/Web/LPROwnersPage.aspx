<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="Mivolor.VMS.Web.LPROwnersPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><asp:Label ID="labelH1" runat="server" Text="<%$ Resources:Resources, SiteMaster_LPROwners %>" /></h1>
    <p><asp:HyperLink ID="linkBackToX" runat="server" NavigateUrl="~/Default.aspx" Text="<%$ Resources:Resources, SiteMaster_Surveillance %>" /></p>
    <p><asp:Button ID="buttonAdd" runat="server" OnClick="buttonAdd_Click" Text="<%$ Resources:Resources, LPROwnersPage_Add %>" /></p>
    <asp:GridView ID="gridView" runat="server" DataKeyNames="ID" AutoGenerateColumns="false" OnRowCommand="gridView_RowCommand">
        <Columns>
            <asp:ButtonField CommandName="Navigate" DataTextField="Plate" HeaderText="<%$ Resources:Resources, LPROwnersPage_Plate %>" />
            <asp:BoundField DataField="Name" HeaderText="<%$ Resources:Resources, LPROwnersPage_Name %>" />
            <asp:BoundField DataField="Model" HeaderText="<%$ Resources:Resources, LPROwnersPage_Model %>" />
            <asp:BoundField DataField="WorkPlace" HeaderText="<%$ Resources:Resources, LPROwnersPage_WorkPlace %>" />
            <asp:BoundField DataField="Position" HeaderText="<%$ Resources:Resources, LPROwnersPage_Position %>" />
            <asp:BoundField DataField="Phone" HeaderText="<%$ Resources:Resources, LPROwnersPage_Phone %>" />
        </Columns>
    </asp:GridView>
</asp:Content>
