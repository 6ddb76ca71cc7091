<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.imageIpLive" %>
<!DOCTYPE html>
<html>
<head>
	<title>Camera</title>
	<%= DynamicStyle %>
</head>
<body class="cameraFrame">
	<div class="header">
		<asp:Label id="lblHeader" runat="server" CssClass="title" />
		<img id="btnRemoveFrame" runat="server" src="images/blank.png" class="button remove" />
	</div>
	<img class="live" src="<%= HttpUtility.HtmlAttributeEncode(deviceConfig.videoUrl) %>" alt="<%= HttpUtility.HtmlAttributeEncode(deviceConfig.displayName) %>" />
</body>
</html>
