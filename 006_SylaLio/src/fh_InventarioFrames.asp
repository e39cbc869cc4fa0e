<%@ Page Language="C#" %>
<html>
<head><title>Existencias</title></head>
<frameset rows="50%,35%,15%">
<frame name="existencias" src="about:blank" />
<frame name="lotes" src="about:blank" />
<frame name="barra" src="fh_InventarioBarra.aspx" />
</frameset>
</html>
