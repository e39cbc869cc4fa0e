<%@ Page Language="C#" %>
<html>
<head><title>Partidas de la orden de entrada</title></head>
<frameset rows="50%,20%,30%">
<frame name="partida" src="FH_OrdenEntradaDetEdit.aspx" />
<frame name="productos" src="FH_OrdenEntradaDetCab.aspx" />
<frame name="partidas" src="FH_OrdenEntradaDet.aspx" />
</frameset>
</html>
