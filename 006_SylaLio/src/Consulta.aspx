<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.Consulta" %>
<html>
<head runat="server"><title>Consulta</title></head>
<body>
<form id="frmConsulta" runat="server">
<asp:Label ID="lbTitulo" runat="server" />
<asp:ImageButton ID="ImExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" /><br />
<asp:TextBox ID="Ed_Mensaje" runat="server" Visible="false" />
<asp:DataGrid ID="GrResultado" runat="server" AllowPaging="true" PageSize="20" OnItemDataBound="GrResultado_ItemDataBound" />
<asp:DataGrid ID="GDescarga" runat="server" />
<asp:Button ID="button1" runat="server" Visible="false" OnClick="button1_Click" />
<asp:Button ID="button2" runat="server" Visible="false" OnClick="button2_Click" />
</form>
</body>
</html>
