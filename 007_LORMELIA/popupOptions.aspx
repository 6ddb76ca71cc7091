<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.popupOptions" %>
<!DOCTYPE html>
<html id="cssPage" runat="server">
<head>
	<title><%= WindowTitle %></title>
	<link rel="stylesheet" type="text/css" href="style/template/<%= LORMELIA.Classes.Settings.templateName %>" />
	<script type="text/javascript">window.onload = function () { <%= onLoadScript %> };</script>
	<%= DynamicSettings %>
</head>
<body class="popup">
	<form id="Form1" runat="server">
		<h1><asp:Label id="lblOptions" runat="server" /></h1>
		<asp:Panel id="panMisc" runat="server">
			<table>
				<tr>
					<td><asp:Label id="lblRoundtrip" runat="server" /></td>
					<td><asp:TextBox id="txtRoundtrip" runat="server" Columns="4" Text="10" /> <asp:Label id="lblRoundtripUnit" runat="server" />
						<asp:RequiredFieldValidator runat="server" ControlToValidate="txtRoundtrip" Text="*" />
						<asp:CompareValidator id="validatorRoundtrip" runat="server" ControlToValidate="txtRoundtrip" Type="Integer" Operator="GreaterThan" ValueToCompare="0" /></td>
				</tr>
				<tr>
					<td><asp:Label id="lblRoundtripCameraList" runat="server" /></td>
					<td><asp:TextBox id="txtRoundtripCameralist" runat="server" Columns="4" Text="10" /> <asp:Label id="lblRoundtripCameraListUnit" runat="server" />
						<asp:RequiredFieldValidator runat="server" ControlToValidate="txtRoundtripCameralist" Text="*" />
						<asp:CompareValidator id="validatorRoundtripCameraList" runat="server" ControlToValidate="txtRoundtripCameralist" Type="Integer" Operator="GreaterThan" ValueToCompare="0" /></td>
				</tr>
				<tr><td><asp:Label id="lblSingleCommandMode" runat="server" /></td><td><asp:CheckBox id="chkSingleCommandMode" runat="server" /></td></tr>
				<tr><td><asp:Label id="lblAutoRescale" runat="server" /></td><td><asp:CheckBox id="chkAutoRescale" runat="server" Checked="true" /></td></tr>
				<tr><td><asp:Label id="lblAlarmsInMV" runat="server" /></td><td><asp:CheckBox id="chkAlarmsInMV" runat="server" /></td></tr>
				<tr><td><asp:Label id="lblClearAlarmCameos" runat="server" /></td><td><asp:CheckBox id="chkClearAlarmCameos" runat="server" /></td></tr>
				<tr><td><asp:Label id="lblHighlightAlarmCameos" runat="server" /></td><td><asp:CheckBox id="chkHighlightAlarmCameos" runat="server" Checked="true" /></td></tr>
				<tr><td><asp:Label id="lblRatio" runat="server" /></td><td><asp:CheckBox id="chkRatio" runat="server" Checked="true" /></td></tr>
				<tr><td><asp:Label id="lblMediaRecorder" runat="server" /></td><td><asp:CheckBox id="chkMediaRecorder" runat="server" /></td></tr>
				<tr>
					<td><asp:Label id="lblBVIPDefaultStream" runat="server" /></td>
					<td><asp:DropDownList id="cmbBVIPDefaultStream" runat="server">
						<asp:ListItem Value="0" Text="Default" />
						<asp:ListItem Value="1" Text="H.264" />
						<asp:ListItem Value="2" Text="Motion JPEG" />
						<asp:ListItem Value="3" Text="MSE" />
					</asp:DropDownList></td>
				</tr>
			</table>
			<asp:Button id="btnLicenses" runat="server" CausesValidation="false" />
		</asp:Panel>
		<asp:Panel id="panVideoCapture" runat="server">
			<table>
				<tr><td><asp:Label id="lblEncoder" runat="server" /></td><td><asp:DropDownList id="ddlEncoder" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlEncoder_SelectedIndexChanged" /> <input id="btnCustomEncoder" runat="server" type="button" value="..." /></td></tr>
				<tr><td><asp:Label id="lblCaptureSize" runat="server" /></td><td><asp:RadioButtonList id="rblImageSize" runat="server" RepeatDirection="Horizontal" /></td></tr>
				<tr>
					<td><asp:Label id="lblEncoderQuality" runat="server" /></td>
					<td><asp:TextBox id="txtEncoderQuality" runat="server" Columns="3" Text="80" /> <asp:Label id="lblPercent" runat="server" />
						<asp:RangeValidator id="RangeValidator2" runat="server" ControlToValidate="txtEncoderQuality" Type="Integer" MinimumValue="1" MaximumValue="100" /></td>
				</tr>
				<tr>
					<td></td>
					<td><asp:TextBox id="txtEncoderFrameRate" runat="server" Columns="3" Text="25" /> <asp:Label id="lblFps" runat="server" />
						<asp:RangeValidator id="RangeValidator3" runat="server" ControlToValidate="txtEncoderFrameRate" Type="Integer" MinimumValue="1" MaximumValue="30" /></td>
				</tr>
				<tr><td><asp:Label id="lblVideoPath" runat="server" /></td><td><asp:TextBox id="txtSavePath" runat="server" /> <asp:Button id="btnAlwaysAsk" runat="server" CausesValidation="false" OnClick="btnAlwaysAsk_Click" /></td></tr>
			</table>
		</asp:Panel>
		<asp:Button id="btnOk" runat="server" OnClick="btnOk_Click" />
		<asp:Button id="btnCancel" runat="server" CausesValidation="false" OnClick="btnCancel_Click" />
		<asp:Button id="btnDefault" runat="server" CausesValidation="false" OnClick="btnDefault_Click" />
	</form>
</body>
</html>
