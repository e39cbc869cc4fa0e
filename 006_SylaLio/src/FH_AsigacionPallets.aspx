<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_AsigacionPallets" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head id="Head1" runat="server"><title>Pallets</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="lblTitulo" runat="server" Text="Asignacion de pallets" /><br />
<asp:Label ID="LblID_IncidenciaT" runat="server" Text="Ticket" /> <asp:Label ID="LblID_Incidencia" runat="server" /><br />
<asp:Label ID="LblOdp_NumPallet" runat="server" Text="Pallet" /> <asp:TextBox ID="TxtOdp_NumPallet" runat="server" />
<asp:Label ID="LblOdp_TipoPallet" runat="server" Text="Tipo" />
<asp:DropDownList ID="DdlOdp_TipoPallet" runat="server"><asp:ListItem Text="AMERICANO" /><asp:ListItem Text="EUROPEO" /><asp:ListItem Text="MEDIO PALLET" /></asp:DropDownList><br />
<asp:Label ID="LblOdp_Largo" runat="server" Text="Largo" /> <asp:TextBox ID="TxtOdp_Largo" runat="server" />
<asp:Label ID="LblOdp_Ancho" runat="server" Text="Ancho" /> <asp:TextBox ID="TxtOdp_Ancho" runat="server" />
<asp:Label ID="LblOdp_Alto" runat="server" Text="Alto" /> <asp:TextBox ID="TxtOdp_Alto" runat="server" />
<asp:Label ID="LblOdp_Peso" runat="server" Text="Peso" /> <asp:TextBox ID="TxtOdp_Peso" runat="server" /><br />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuardar_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click" />
<asp:ImageButton ID="imgEliminar" runat="server" ImageUrl="images/blank.gif" AlternateText="Eliminar" OnClick="imgEliminar_Click" /><br />
<asp:DataGrid ID="GrPallet" runat="server"><Columns><dgc:CheckBoxColumn /></Columns></asp:DataGrid>
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</ContentTemplate></asp:UpdatePanel>
</form>
</body>
</html>
