<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenEntradaDetSerieEdit" %>
<html>
<head runat="server"><title>Serie de la partida</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" /><br />
<asp:Label ID="lbMensaje" runat="server" /><br />
Job <asp:TextBox ID="Ed_Job" runat="server" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
</form>
</body>
</html>
