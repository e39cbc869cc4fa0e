<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Hojaruta_OdsOtsMasivo" %>
<html>
<head runat="server"><title>Hoja de ruta</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Hoja de ruta de ODS y OTS" /><br />
<asp:Label ID="lbCliente" runat="server" Text="Cliente" /> <asp:DropDownList ID="DD_Client" runat="server" /><br />
<asp:Button ID="FU_Ods_Download" runat="server" Text="Descargar ODS" OnClick="FU_Ods_Download_Click" />
<asp:Button ID="FU_Ots_Download" runat="server" Text="Descargar OTS" OnClick="FU_Ots_Download_Click" />
</form>
</body>
</html>
