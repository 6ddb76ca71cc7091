<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.imageVSDKviewer" %>
<!DOCTYPE html>
<html>
<head>
	<title>Viewer</title>
	<link rel="stylesheet" type="text/css" href="style/playerbase.css" />
	<%= DynamicSettings %>
	<script type="text/javascript">
		window.onload = function () {
			var cameo = document.getElementById("Cameo");
			cameo.Connect(ConnectionUrl, ProgId);
			cameo.ShowLive(Camera);
		};
	</script>
</head>
<body class="cameraFrame">
	<%= CameoObject %>
	<%= WsClientObject %>
</body>
</html>
