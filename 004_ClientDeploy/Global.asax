<%@ Application Language="C#" Inherits="ClientDeploy.Global" %>
