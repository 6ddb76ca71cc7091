<%@ Control Language="C#" AutoEventWireup="false" Inherits="LORMELIA.Controls.ArchiveToolbar" %>
<span class="archiveToolbar">
	<input id="btnPrevious" runat="server" type="button" value="|&lt;" />
	<input id="btnStepBack" runat="server" type="button" value="&lt;|" />
	<input id="btnPause" runat="server" type="button" value="||" />
	<input id="btnPlay" runat="server" type="button" value="&gt;" />
	<input id="btnStepForward" runat="server" type="button" value="|&gt;" />
	<input id="btnNext" runat="server" type="button" value="&gt;|" />
</span>
