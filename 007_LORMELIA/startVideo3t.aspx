<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.startVideo3t" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD HTML 4.01 Frameset//EN" "http://www.w3.org/TR/html4/frameset.dtd">
<html>
<head runat="server">
	<title>Video</title>
	<link id="cssPage" runat="server" rel="stylesheet" type="text/css" />
	<%= DynamicSettings %>
</head>
<frameset id="fsTop" rows="<%= rowsTop %>" onload="<%= sOnLoadText %>" border="0">
<frame name="frHideFrames" src="frHideFrames.aspx" scrolling="no" noresize="noresize" />
<%= mainFrames %></frameset>
</html>
