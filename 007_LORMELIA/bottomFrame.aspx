<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.bottomFrame" %>
<%@ Register TagPrefix="uc" TagName="ArchiveToolbar" Src="Controls/ArchiveToolbar.ascx" %>
<%@ Register TagPrefix="uc" TagName="slider" Src="Controls/slider.ascx" %>
<!DOCTYPE html>
<html>
<head id="header" runat="server">
	<title>Archive</title>
	<link id="cssPage" runat="server" rel="stylesheet" type="text/css" />
	<script type="text/javascript">
		// Sends a playback command (and its value) to every camera frame of the frameset.
		function archiveCommand(command, value) {
			for (var i = 0; i < parent.frames.length; i++)
				parent.frames[i].postMessage({ command: command, value: value }, "*");
		}
		function setSpeed(value) { archiveCommand("speed", value); }
		function setVolume(value) { archiveCommand("volume", value); }
	</script>
</head>
<body class="bottomFrame">
	<form id="Form1" method="post" runat="server">
		<uc:ArchiveToolbar id="ArchiveToolbar1" runat="server" />
		Speed <uc:slider id="Slider1" runat="server" Minimum="-16" Maximum="16" Value="1" OnChange="setSpeed" />
		Volume <uc:slider id="Slider2" runat="server" Minimum="0" Maximum="100" Value="50" OnChange="setVolume" />
		<span id="lblLayoutNo" runat="server">Alarm layout</span> <input id="txtAlarmLayoutNum" runat="server" type="text" size="3" />
		<span id="lblGroupSize" runat="server">Cameras</span> <input id="txtCameoNumForAlarm" runat="server" type="text" size="3" />
		<span id="lblMonitor" runat="server">Monitor</span> <input id="txtAlarmLayoutMonitor" runat="server" type="text" size="3" />
		<span id="lblDefault" runat="server">Default</span> <input id="chkDefaultAlarmLayout" runat="server" type="checkbox" />
		<input id="btnAlarmlayoutRestore" runat="server" type="button" value="Restore" onclick="archiveCommand('alarmLayoutRestore', document.getElementById('txtAlarmLayoutNum').value);" />
		<input id="btnAlarmlayoutDelete" runat="server" type="button" value="Delete" onclick="archiveCommand('alarmLayoutDelete', document.getElementById('txtAlarmLayoutNum').value);" />
		<input id="btnAlarmlayoutSave" runat="server" type="button" value="Save" onclick="archiveCommand('alarmLayoutSave', [document.getElementById('txtAlarmLayoutNum').value, document.getElementById('txtCameoNumForAlarm').value, document.getElementById('txtAlarmLayoutMonitor').value, document.getElementById('chkDefaultAlarmLayout').checked]);" />
	</form>
</body>
</html>
