<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.popupSnapshot" %>
<!DOCTYPE html>
<html>
<head runat="server">
	<title>Snapshot</title>
	<link id="cssPage" runat="server" rel="stylesheet" type="text/css" />
	<%= DynamicSettings %>
</head>
<body class="popup">
	<form id="form1" runat="server">
		<h1 id="h1Caption" runat="server">Snapshot</h1>
		<table>
			<tr><td><asp:Label id="lblCameraName" runat="server" Text="Camera:" /></td><td><asp:Label id="lblCameraNameValue" runat="server" /></td></tr>
			<tr><td><asp:Label id="lblTime" runat="server" Text="Time:" /></td><td><asp:Label id="lblTimeValue" runat="server" /></td></tr>
			<tr><td><asp:Label id="lblSource" runat="server" Text="Source:" /></td><td><asp:Label id="lblSourceValue" runat="server" /></td></tr>
		</table>
		<p><asp:Label id="lblComputer" runat="server" Text="Computer: " /></p>
		<img id="imgSnapshot" runat="server" alt="Snapshot" />
		<p><asp:Button id="btnPrint" runat="server" Text="Print" OnClientClick="window.print(); return false;" /></p>
	</form>
</body>
</html>
