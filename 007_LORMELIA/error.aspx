<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.error" %>
<!DOCTYPE html>
<html>
<head runat="server">
	<title>Message</title>
	<link id="cssPage" runat="server" rel="stylesheet" type="text/css" />
	<script type="text/javascript">
		function copyKey() {
			if (window.clipboardData) window.clipboardData.setData("Text", ErrorKey);
			else navigator.clipboard.writeText(ErrorKey);
		}
	</script>
</head>
<body class="errorFrame">
	<table class="message">
		<tr id="rowHeader" runat="server">
			<td><img id="imgErrorIcon" runat="server" /></td>
			<td><asp:Label id="lblHeader" runat="server" CssClass="title" /></td>
			<td id="tdIcons" runat="server"><img id="btnRemoveFrame" runat="server" src="images/blank.png" class="button remove" /></td>
		</tr>
		<tr>
			<td colspan="3">
				<asp:Label id="lblMessage" runat="server" /><br />
				<asp:HyperLink id="lnkRetry" runat="server" /> <asp:HyperLink id="lnkCopyKey" runat="server" />
			</td>
		</tr>
	</table>
	<%= DynamicSettings %>
</body>
</html>
