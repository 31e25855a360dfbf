<%@ Page Language="C#" MasterPageFile="~/Site.Master" Inherits="Mivolor.VMS.Web.Login" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:Login ID="LoginUser" runat="server" OnAuthenticate="LoginUser_Authenticate" OnLoggedIn="LoginUser_LoggedIn"
        TitleText="<%$ Resources:Resources, Login_Authorization %>"
        UserNameLabelText="<%$ Resources:Resources, Login_Username %>"
        PasswordLabelText="<%$ Resources:Resources, Login_Password %>"
        RememberMeText="<%$ Resources:Resources, Login_StayLoggedIn %>"
        LoginButtonText="<%$ Resources:Resources, Login_Login %>"
        FailureText="<%$ Resources:Resources, Login_InvalidUsernameOrPassword %>"
        UserNameRequiredErrorMessage="<%$ Resources:Resources, Login_InputUsername %>" />
</asp:Content>
