<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.ConsultaTotales" %>
<html>
<head runat="server"><title>Resumen de servicios</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" />
<asp:ImageButton ID="ImExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" />
<asp:ImageButton ID="imgGrafica" runat="server" ImageUrl="images/blank.gif" AlternateText="Grafica" /><br />
<asp:DataGrid ID="GrResultado" runat="server" OnItemDataBound="GrResultado_ItemDataBound" />
</form>
</body>
</html>
