<%@ Page Language="C#" AutoEventWireup="false" Inherits="LORMELIA.imageVSDK" %>
<!DOCTYPE html>
<html>
<head runat="server">
	<title>Camera</title>
	<link id="cssPage" runat="server" rel="stylesheet" type="text/css" />
</head>
<body class="cameraFrame">
	<div class="header">
		<img id="imgCameraIcon" runat="server" />
		<asp:Label id="lblHeader" runat="server" CssClass="title" />
		<asp:Label id="lblDeviceIP" runat="server" CssClass="deviceIP" Visible="false" />
	</div>
	<div id="cameo" class="video"></div>
	<div class="toolbar">
		<img id="btnToggleStream" runat="server" src="images/blank.png" class="button" />
		<img id="btnTrackInfo" runat="server" src="images/blank.png" class="button" />
		<img id="btnToggleSound" runat="server" src="images/blank.png" class="button" visible="false" />
		<img id="btnToggleMicrophone" runat="server" src="images/blank.png" class="button" />
		<img id="btnToggleMotionInfo" runat="server" src="images/blank.png" class="button" />
		<img id="btnDeviceSettings" runat="server" src="images/blank.png" class="button" />
		<img id="btnRecording" runat="server" src="images/blank.png" class="button" />
		<img id="btnRemoveFrame" runat="server" src="images/blank.png" class="button remove" />
	</div>
	<%= DynamicSettings %>
</body>
</html>
