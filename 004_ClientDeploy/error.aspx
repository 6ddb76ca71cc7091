<%@ Page Language="C#" Inherits="ClientDeploy.ErrorPage" AutoEventWireup="true" %>
<html>
<head><title><%= LocRM.GetString("LoaderTitle") %></title></head>
<body bgcolor="#1F3A60" text="white">
	<form id="Form1" method="post" runat="server">
		<% Output_ErrorComponents(); %>
	</form>
</body>
</html>
