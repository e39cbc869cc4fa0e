<%@ Page Language="C#" %>
<html>
<head><title>Partidas de la orden de salida</title></head>
<frameset rows="40%,25%,15%,20%">
<frame name="partida" src="FH_OrdenSalidaDetEdit.aspx" />
<frame name="partidas" src="FH_ordensalidadet.aspx" />
<frame name="apartado" src="FH_apartado.aspx" />
<frame name="disponible" src="FH_disponible.aspx" />
</frameset>
</html>
