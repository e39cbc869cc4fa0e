<%@ Page Language="C#" %>
<html>
<head><title>Consulta de inventario</title></head>
<frameset rows="55%,45%">
<frame name="inventario" src="FH_ConsultaInventarioCab.aspx" />
<frame name="detalle" src="about:blank" />
</frameset>
</html>
