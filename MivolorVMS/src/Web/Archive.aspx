<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="Mivolor.VMS.Web.Archive" %>
<asp:Content ContentPlaceHolderID="HeadContent" runat="server">
    <script type="text/javascript" src="/Scripts/Default.js"></script>
    <script type="text/javascript" src="/Scripts/Archive.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p>
        <asp:Label ID="labelDateTime" runat="server" AssociatedControlID="textDateTime" Text="<%$ Resources:Resources, Archive_DateAndTime %>" />
        <asp:TextBox ID="textDateTime" runat="server" />
        <asp:Button ID="buttonGoTo" runat="server" OnClick="buttonGoTo_Click" Text="<%$ Resources:Resources, Archive_GoTo %>" />
        <asp:Button ID="buttonPlayBackward" runat="server" OnCommand="buttonPlay_Command" CommandArgument="Backward" Text="<%$ Resources:Resources, Archive_PlayBackward %>" />
        <asp:Button ID="buttonPause" runat="server" OnCommand="buttonPlay_Command" CommandArgument="Pause" Text="<%$ Resources:Resources, Archive_Pause %>" />
        <asp:Button ID="buttonPlayForward" runat="server" OnCommand="buttonPlay_Command" CommandArgument="Forward" Text="<%$ Resources:Resources, Archive_PlayForward %>" />
        <asp:Label ID="labelSpeed" runat="server" AssociatedControlID="listSpeed" Text="<%$ Resources:Resources, Archive_Speed %>" />
        <asp:DropDownList ID="listSpeed" runat="server" AutoPostBack="true">
            <asp:ListItem Value="0.5" Text="0.5x" />
            <asp:ListItem Value="1" Text="1x" Selected="True" />
            <asp:ListItem Value="2" Text="2x" />
            <asp:ListItem Value="4" Text="4x" />
            <asp:ListItem Value="8" Text="8x" />
            <asp:ListItem Value="16" Text="16x" />
        </asp:DropDownList>
    </p>
    <asp:HiddenField ID="hiddenPosition" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="hiddenRate" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="hiddenCellCount" runat="server" ClientIDMode="Static" />
    <asp:PlaceHolder ID="placeHolder" runat="server" />
</asp:Content>
