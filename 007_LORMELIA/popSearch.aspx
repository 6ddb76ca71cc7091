<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.popSearch" %>
<%@ Register TagPrefix="uc" TagName="slider" Src="Controls/slider.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<title><%= strWindowTitle %></title>
	<%= DynamicStyle %>
	<script type="text/javascript">
		window.onload = function () { <%= onLoadScript %> };
		function toggleTransactionData() {
			var panel = document.getElementById('transactionData');
			panel.style.display = panel.style.display == 'none' ? '' : 'none';
		}
		// The sliders write their value into the time fields.
		function setTimePart(id, value) { document.getElementById(id).value = (value < 10 ? '0' : '') + value; }
		function setHour(value) { setTimePart('txtHour', value); }
		function setMinute(value) { setTimePart('txtMinute', value); }
		function setSecond(value) { setTimePart('txtSecond', value); }
	</script>
	<%= DynamicSettings %>
</head>
<body class="popup">
	<form id="Form1" runat="server">
		<h1><asp:Label id="lblHeader" runat="server" Text="Search period" /></h1>
		<asp:Calendar id="calHoliday" runat="server" OnSelectionChanged="calHoliday_SelectionChanged" />
		<table class="time">
			<tr><td><asp:Label id="lblHour" runat="server" Text="Hour" /></td><td><asp:TextBox id="txtHour" runat="server" MaxLength="2" Columns="2" /></td><td><uc:slider id="sliHour" runat="server" Maximum="23" OnChange="setHour" /></td></tr>
			<tr><td><asp:Label id="lblMinute" runat="server" Text="Minute" /></td><td><asp:TextBox id="txtMinute" runat="server" MaxLength="2" Columns="2" /></td><td><uc:slider id="sliMinute" runat="server" Maximum="59" OnChange="setMinute" /></td></tr>
			<tr><td><asp:Label id="lblSecond" runat="server" Text="Second" /></td><td><asp:TextBox id="txtSecond" runat="server" MaxLength="2" Columns="2" /></td><td><uc:slider id="sliSecond" runat="server" Maximum="59" OnChange="setSecond" /></td></tr>
		</table>
		<asp:Label id="lblCopyTime" runat="server" Text="Copy the time to:" />
		<table class="range">
			<tr>
				<td><asp:Button id="btnAddStartTime" runat="server" Text="Start time" OnClick="btnAddStartTime_Click" /></td>
				<td><asp:TextBox id="TextBox1" runat="server" ReadOnly="true" /></td>
				<td><asp:ImageButton id="btnDelStartTime" runat="server" ImageUrl="images/blank.png" AlternateText="Delete start time" /></td>
			</tr>
			<tr>
				<td><asp:Button id="btnAddEndTime" runat="server" Text="End time" OnClick="btnAddEndTime_Click" /></td>
				<td><asp:TextBox id="TextBox2" runat="server" ReadOnly="true" /></td>
				<td><asp:ImageButton id="btnDelEndTime" runat="server" ImageUrl="images/blank.png" AlternateText="Delete end time" /></td>
			</tr>
		</table>
		<input id="btnTransactionData" runat="server" type="button" value="Transaction data" onclick="toggleTransactionData()" />
		<div id="transactionData" style="display:none">
			<asp:Label id="lblTransactionData" runat="server" Text="Transaction data" />
			<table>
				<tr><td><asp:Label id="lblAmount" runat="server" Text="Amount" /></td><td><input id="Betrag" runat="server" type="text" /></td></tr>
				<tr><td><asp:Label id="lblCreditCardNo" runat="server" Text="Credit card number" /></td><td><input id="Kreditkartennr" runat="server" type="text" /></td></tr>
				<tr><td><asp:Label id="lblAccountNr" runat="server" Text="Account number" /></td><td><input id="Kontonummer" runat="server" type="text" /></td></tr>
				<tr><td><asp:Label id="lblATMNo" runat="server" Text="ATM number" /></td><td><input id="Geldautomat" runat="server" type="text" /></td></tr>
				<tr><td><asp:Label id="lblBankCode" runat="server" Text="Bank code" /></td><td><input id="BLZ" runat="server" type="text" /></td></tr>
				<tr><td><asp:Label id="lblTransactionNo" runat="server" Text="Transaction number" /></td><td><input id="TAN" runat="server" type="text" /></td></tr>
				<tr><td><asp:Label id="lblScanCode" runat="server" Text="Scan code" /></td><td><input id="Scancode" runat="server" type="text" /></td></tr>
				<tr><td><span id="spanATMPos" runat="server"><asp:Label id="lblATMPos" runat="server" Text="ATM position" /></span></td><td><input id="txtATMPos" runat="server" type="text" /></td></tr>
			</table>
		</div>
		<asp:Button id="btSave" runat="server" Text="OK" OnClick="btSave_Click" />
		<asp:Button id="btCancel" runat="server" Text="Cancel" OnClick="btCancel_Click" />
	</form>
</body>
</html>
