<%@ Page Language="C#" Inherits="ClientDeploy.CustomPage" AutoEventWireup="true" %>
<html>
<head><title><%= LocRM.GetString("LoaderTitle") %></title></head>
<body bgcolor="#1F3A60" text="white">
	<form id="Form1" method="post" runat="server">
		<% Output_WaitForNavigate(); %>
		<% Output_AccessEngine_Cab(); %>
		<%
		if (VIEInstalled())
		{
			CenterText("-", 4);
			CenterText(LocRM.GetString("VideoEngine_Update"), 4, "textVideoEngineUpdate");
			WriteScriptToClient("blinkText('textVideoEngineUpdate')");
			// Class id of the Video Engine loader control in VE_Loader.cab (a placeholder: the package is not in this tree).
			installCabfile("6C1D4B3E-2F0A-4E8B-9A57-3D2C1B0E9F84", "VE_Loader.cab", (string)Application["cabVersion"]);
			WriteScriptToClient("blink(false)");
			WriteScriptToClient("setText('textVideoEngineUpdate', '" + LocRM.GetString("VideoEngine_Update_Finished") + "')");
			setInfoBox(LocRM.GetString("Component_Update_Ready"));
		}
		%>
	</form>
</body>
</html>
