<%@ Page Language="C#" AutoEventWireup="false" Inherits="LORMELIA.frHideFrames" %>
<!DOCTYPE html>
<html>
<head>
	<title></title>
	<%= DynamicStyle %>
	<script type="text/javascript">
		// Hides or shows the archive toolbar frame (the last row of the parent frameset).
		function toggleFrames(link) {
			var frameset = parent.document.getElementById("fsTop");
			var rows = frameset.rows.split(",");
			var hide = rows[2] != "0";
			rows[2] = hide ? "0" : "80";
			frameset.rows = rows.join(",");
			link.innerHTML = hide ? "<%= getString("lnkShowFrames") %>" : "<%= getString("lnkHideFrames") %>";
		}
	</script>
</head>
<body class="hideFrames">
	<form id="Form1" method="post" runat="server">
		<a href="#" onclick="toggleFrames(this); return false;"><%= getString("lnkHideFrames") %></a>
	</form>
</body>
</html>
