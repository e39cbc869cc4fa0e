<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_OrdenDistribucionDocumentoFrames" %>
<html>
<head><title>Documentos de la orden de distribucion</title></head>
<frameset rows="50%,50%">
<frame name="documento" src="FH_OrdenDistribucionDocumentos.aspx" />
<frame name="documentos" src="FH_OrdeDistribucionDocumentosCab.aspx" />
</frameset>
</html>
