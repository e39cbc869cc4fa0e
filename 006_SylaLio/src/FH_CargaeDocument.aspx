<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CargaeDocument" %>
<html>
<head id="Head1" runat="server"><title>Carga de eDocument</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Carga de eDocument" /><br />
<asp:Label ID="lblPedidos" runat="server" Text="Archivo" /> <asp:FileUpload ID="fuPedidos" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuardar_Click" />
</form>
</body>
</html>
