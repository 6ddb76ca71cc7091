<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.blank" %>
<!DOCTYPE html>
<html>
<head>
	<title></title>
	<%= DynamicStyle %>
</head>
<body class="blank">
	<form id="Form1" method="post" runat="server"></form>
</body>
</html>
