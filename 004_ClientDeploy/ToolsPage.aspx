<%@ Page Language="C#" Inherits="ClientDeploy.ToolsPage" AutoEventWireup="true" %>
<html>
<head><title><%= GetString("ToolsTitle") %></title></head>
<body style="font-family:Arial">
	<form id="Form1" method="post" runat="server">
		<h2><%= GetString("ToolsHeader") %></h2>
		<asp:Repeater id="ToolsRepeater" runat="server" DataSource="<%# toolsTable %>">
			<HeaderTemplate><table cellpadding="6"></HeaderTemplate>
			<ItemTemplate>
				<tr>
					<td><b><%# DataBinder.Eval(Container.DataItem, "title") %></b><br><%# DataBinder.Eval(Container.DataItem, "shortDescription") %></td>
					<td><%# DataBinder.Eval(Container.DataItem, "fullDescription") %></td>
					<td><a href="<%# DataBinder.Eval(Container.DataItem, "downloadURL") %>"><%# DataBinder.Eval(Container.DataItem, "downloadText") %></a></td>
				</tr>
			</ItemTemplate>
			<FooterTemplate></table></FooterTemplate>
		</asp:Repeater>
	</form>
</body>
</html>
