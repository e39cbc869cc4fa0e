<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CargaZonaExtendida" %>
<html>
<head runat="server"><title>Zona extendida</title></head>
<body>
<form id="frmCargaZonaExtendida" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Zona extendida" /><br />
<asp:FileUpload ID="fuEntrada" runat="server" />
<asp:Label ID="lblArchivo" runat="server" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="imgLog" runat="server" ImageUrl="images/blank.gif" AlternateText="Bitácora" Visible="false" OnClick="imgLog_Click" />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body>
</html>
