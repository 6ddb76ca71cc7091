<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.startCABsInstallation" %>
<!DOCTYPE html>
<html>
<head runat="server">
	<title>Installing the video components</title>
	<link id="cssPage" runat="server" rel="stylesheet" type="text/css" />
</head>
<body>
	<%-- The class ids stand for the loader controls in the two packages, which are not in this tree. --%>
	<p>Installing the video components ...</p>
	<object id="objVideoEngine" classid="CLSID:6C1D4B3E-2F0A-4E8B-9A57-3D2C1B0E9F84" codebase="Packages/Video_Engine/VE_Loader.cab<%= VieVersion.Length > 0 ? "#Version=" + VieVersion : "" %>" style="width: 0px; height: 0px;"></object>
	<object id="objVideoSDK" classid="CLSID:3F2A7C51-8B4D-4E6A-B0C9-5D1E2F3A4B6C" codebase="Packages/Video_SDK/VideoSDK.cab<%= VSDKVersion.Length > 0 ? "#Version=" + VSDKVersion : "" %>" style="width: 0px; height: 0px;"></object>
</body>
</html>
