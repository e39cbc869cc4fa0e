<%@ Page Language="C#" %>
<html>
<head><title>Disponible por lote</title></head>
<frameset rows="45%,40%,15%">
<frame name="existencias" src="about:blank" />
<frame name="disponible" src="about:blank" />
<frame name="filtro" src="Fh_OrdenEntradaFiltro.aspx" />
</frameset>
</html>
