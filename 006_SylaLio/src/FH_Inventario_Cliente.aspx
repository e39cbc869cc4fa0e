<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Inventario_Cliente" %>
<html>
<head runat="server"><title>Inventario del cliente</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Inventario del cliente" /><br />
<asp:FileUpload ID="fuEntrada" runat="server" />
<asp:Label ID="lblProductos" runat="server" /><br />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:Label ID="lbArchivo" runat="server" Text="Archivo" /> <asp:TextBox ID="txtArchivo" runat="server" />
<asp:ImageButton ID="imgReporte" runat="server" ImageUrl="images/blank.gif" AlternateText="Reporte" OnClick="imgReporte_Click" />
<asp:HyperLink ID="hlnkArchivoProc" runat="server" />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body>
</html>
