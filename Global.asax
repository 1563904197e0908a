<%@ Application Inherits="Decembre.MvcApplication" %>
