<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ConsultaScaneados" %>
<html>
<head runat="server"><title>Escaneados</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" /> <asp:Button ID="cmdScaneados" runat="server" Enabled="false" />
<asp:ImageButton ID="ImExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" /><br />
<asp:DataGrid ID="GrScaneados" runat="server" AllowPaging="true" PageSize="20" OnItemDataBound="GrScaneados_ItemDataBound" />
<asp:Button ID="button1" runat="server" Visible="false" />
<asp:Button ID="button2" runat="server" Visible="false" />
</form>
</body>
</html>
