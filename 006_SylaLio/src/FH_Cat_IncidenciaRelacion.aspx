<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Cat_IncidenciaRelacion" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Relacion de tickets</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Relacion de tickets" />
<br />
<asp:Label ID="lblTicketPadre" runat="server" Text="Ticket padre" />
<asp:TextBox ID="txtTicketPadre" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgMuestraTodo_Click" />
<br />
<asp:Label ID="LblTicketHijo" runat="server" Text="Ticket relacionado" />
<asp:TextBox ID="TxtTicketHijo" runat="server" />
<br />
<asp:Label ID="lbReferencia" runat="server" Text="Referencia" />
<asp:TextBox ID="txtReferencia" runat="server" />
<br />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" />
<asp:DropDownList ID="cboEstatus" runat="server" />
<asp:TextBox ID="txtID_IncidenciaRelacion" runat="server" ReadOnly="true" />
<br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresa_Click" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click1" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<input type="image" id="imgPartidas" runat="server" src="images/blank.gif" alt="Partidas" />
<br /><asp:DataGrid ID="GrLocalidad" runat="server" OnItemDataBound="GrLocalidad_ItemDataBound">
<Columns><dgc:CheckBoxColumn /></Columns>
</asp:DataGrid>
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
