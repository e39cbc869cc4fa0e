<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ManifiestoFrames1" %>
<html>
<head><title>Entregas del manifiesto</title></head>
<frameset rows="30%,35%,35%">
<frame name="manifiesto" src="FH_Manifiesto_CabDet.aspx" />
<frame name="entregas" src="FH_ManifiestoDet_Edit.aspx" />
<frame name="ordenes" src="FH_ManifiestoDet.aspx" />
</frameset>
</html>
