<%@ Page Language="C#" AutoEventWireup="true" Inherits="LORMELIA.imageSequence" %>
