<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.imagePanasonicHD300" %>
<!DOCTYPE html>
<html>
<head runat="server">
	<title>Camera</title>
	<link id="cssPage" runat="server" rel="stylesheet" type="text/css" />
	<%= DynamicSettings %>
	<script type="text/javascript">
		// Fetches the camera's image with its credentials and shows it, once a second.
		function refresh() {
			var request = new XMLHttpRequest();
			request.open("GET", CameraUrl + "&t=" + new Date().getTime());
			request.responseType = "blob";
			var credentials = "<%= getCredentials() %>";
			if (credentials.length > 0)
				request.setRequestHeader("Authorization", "Basic " + credentials);
			request.onload = function () { document.getElementById("imgLive").src = URL.createObjectURL(request.response); };
			request.send();
		}
		window.setInterval(refresh, 1000);
	</script>
</head>
<body class="cameraFrame" onload="refresh();">
	<form id="Form1" method="post" runat="server">
		<div class="header">
			<img id="imgCameraIcon" runat="server" />
			<asp:Label id="lblHeader" runat="server" CssClass="title" />
			<img id="btnRemoveFrame" runat="server" src="images/blank.png" class="button remove" />
		</div>
		<img id="imgLive" class="live" />
	</form>
</body>
</html>
