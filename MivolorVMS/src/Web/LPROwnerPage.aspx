<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="Mivolor.VMS.Web.LPROwnerPage" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h1><asp:Label ID="labelH1" runat="server" Text="<%$ Resources:Resources, LPROwnerPage_AddTitle %>" /></h1>
    <p><asp:HyperLink ID="linkBackToX" runat="server" NavigateUrl="~/LPROwnersPage.aspx" Text="<%$ Resources:Resources, SiteMaster_LPROwners %>" /></p>
    <table>
        <tr><td>ID</td><td><input type="text" id="textID" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_FamilyName %>" /></td><td><input type="text" id="textFamilyName" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_FirstName %>" /></td><td><input type="text" id="textFirstName" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_MiddleName %>" /></td><td><input type="text" id="textMiddleName" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_Plate %>" /></td><td><input type="text" id="textPlate" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_Model %>" /></td><td><input type="text" id="textModel" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_VinCode %>" /></td><td><input type="text" id="textVinCode" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_WorkPlace %>" /></td><td><input type="text" id="textWorkPlace" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_Position %>" /></td><td><input type="text" id="textPosition" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_Phone %>" /></td><td><input type="text" id="textPhone" runat="server" /></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_Description %>" /></td><td><textarea id="textDescription" runat="server" rows="3" cols="40"></textarea></td></tr>
        <tr><td><asp:Literal runat="server" Text="<%$ Resources:Resources, LPROwnerPage_Groups %>" /></td><td><asp:CheckBoxList ID="listGroups" runat="server" /></td></tr>
    </table>
    <p>
        <asp:Button ID="buttonOk" runat="server" OnClick="buttonOk_Click" Text="<%$ Resources:Resources, LPROwnerPage_Save %>" />
        <asp:Button ID="buttonCancel" runat="server" OnClick="buttonCancel_Click" Text="<%$ Resources:Resources, LPROwnerPage_Cancel %>" />
        <asp:Button ID="buttonDelete" runat="server" OnClick="buttonDelete_Click" Text="<%$ Resources:Resources, LPROwnerPage_Delete %>" />
    </p>
</asp:Content>
