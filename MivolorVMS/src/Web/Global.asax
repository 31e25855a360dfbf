<%@ Application Language="C#" Inherits="Mivolor.VMS.Web.Global" %>
