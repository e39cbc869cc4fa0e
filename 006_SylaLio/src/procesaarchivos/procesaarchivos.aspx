<%@ Page Language="C#" AutoEventWireup="true" Inherits="procesaarchivos.ProcesaArchivo" %>
<html>
<head><title>Carga de partidas</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" /><br />
<asp:Image ID="imgProcesando" runat="server" ImageUrl="../images/blank.gif" />
<asp:Label ID="lblMensaje" runat="server" ForeColor="Red" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="../images/blank.gif" AlternateText="Regresar" />
<asp:Button ID="btnEnviar" runat="server" Text="Enviar" Visible="false" />
</form>
</body>
</html>
