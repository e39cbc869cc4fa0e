<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenReubicacionFrames" %>
<html>
<head><title>Partidas de la orden de reubicacion</title></head>
<frameset rows="70%,30%">
<frame name="reubicacion" src="FH_Reubicacion.aspx" />
<frame name="partidas" src="about:blank" />
</frameset>
</html>
