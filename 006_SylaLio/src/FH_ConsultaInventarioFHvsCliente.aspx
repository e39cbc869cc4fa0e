<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ConsultaInventarioFHvsCliente" %>
<html>
<head runat="server"><title>Concentrado de servicios</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" />
<asp:ImageButton ID="ImExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" OnClick="ImExcel_Click" /><br />
<asp:DataGrid ID="GrResultado" runat="server" AllowPaging="true" PageSize="10" OnPageIndexChanged="GrResultado_PageIndexChanged" OnItemDataBound="GrResultado_ItemDataBound" />
<asp:Button ID="button1" runat="server" Visible="false" />
<asp:Button ID="button2" runat="server" Visible="false" />
</form>
</body>
</html>
