<%@ Page Language="C#" AutoEventWireup="false" Inherits="LORMELIA.imageDivarProxy" %>
<!DOCTYPE html>
<html>
<head>
	<title>Camera</title>
	<%= DynamicStyle %>
	<%= DynamicSettings %>
	<script type="text/javascript">
		<%= getLocaleDateFunction %>
		// Reloads the image every second and shows the time it was taken.
		function refresh() {
			var now = new Date();
			document.getElementById("imgLive").src = DivarUrl + "<%= HttpUtility.JavaScriptStringEncode(passwordString) %>" + "&t=" + now.getTime();
			document.getElementById("lblTime").innerHTML = getLocaleDate(now);
		}
		window.setInterval(refresh, 1000);
	</script>
</head>
<body class="cameraFrame" onload="refresh();">
	<img id="imgLive" class="live" />
	<div id="lblTime" class="time"></div>
</body>
</html>
