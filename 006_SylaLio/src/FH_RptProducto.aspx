<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_RptProducto" %>
<html>
<head runat="server"><title>Productos</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Productos" />
<asp:ImageButton ID="ImExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" OnClick="ImExcel_Click" /><br />
<asp:DataGrid ID="GrProductos" runat="server" OnItemDataBound="GrProductos_ItemDataBound" />
<asp:Button ID="button1" runat="server" Visible="false" />
<asp:Button ID="button2" runat="server" Visible="false" />
</form>
</body>
</html>
