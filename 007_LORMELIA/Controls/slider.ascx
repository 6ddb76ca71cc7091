<%@ Control Language="C#" AutoEventWireup="false" Inherits="LORMELIA.Controls.slider" %>
<span class="slider"><input id="rngValue" runat="server" type="text" /> <span id="lblValue" runat="server" class="sliderValue"></span></span>
