<%@ Page Language="C#" AutoEventWireup="false" Inherits="LORMELIA.imageDibosLive" %>
<!DOCTYPE html>
<html>
<head>
	<title>Camera</title>
	<%= DynamicStyle %>
	<%= DynamicSettings %>
</head>
<body class="cameraFrame">
	<div class="header">
		<img id="imgCameraIcon" runat="server" />
		<asp:Label id="lblHeader" runat="server" CssClass="title" />
		<img id="btnRemoveFrame" runat="server" src="images/blank.png" class="button remove" />
	</div>
	<img class="live" src="<%= HttpUtility.HtmlAttributeEncode(GetPdata) %>" />
</body>
</html>
