<%@ Page Language="C#" Inherits="ClientDeploy.LoaderPage" AutoEventWireup="true" %>
<html>
<head><title><%= LoaderTitle() %></title></head>
<body bgcolor="#1F3A60" text="white">
	<form id="Form1" method="post" runat="server">
		<% Output(); %>
	</form>
</body>
</html>
