<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_ManifiestoCabEdit" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Asignacion de manifiestos</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Asignacion de manifiestos" /> <asp:Label ID="lbMensaje" runat="server" /><br />
Operador <asp:DropDownList ID="cmbOperador" runat="server" /> Unidad <asp:DropDownList ID="cmbUnidadTransporte" runat="server" />
Tipo de envio <asp:DropDownList ID="cmbTipoEnvio" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="1" Text="Foraneo" /><asp:ListItem Value="0" Text="Local" /><asp:ListItem Value="2" Text="Local/Foraneo" /></asp:DropDownList><br />
Zona <asp:DropDownList ID="cmbZona" runat="server" /> Montacarguista <asp:DropDownList ID="cmbMontacarguista" runat="server" />
Auxiliar <asp:DropDownList ID="cmbAuxiliar" runat="server" /> Estatus <asp:DropDownList ID="cmbEstatus" runat="server" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgAgregarSol" runat="server" ImageUrl="images/blank.gif" AlternateText="Agregar" />
<asp:ImageButton ID="imgBorrar" runat="server" ImageUrl="images/blank.gif" AlternateText="Quitar" /><br />
<asp:TextBox ID="txtAEliminar" runat="server" Visible="false" /> <asp:TextBox ID="txtSolicitud_a_Borrar" runat="server" ReadOnly="true" /> <asp:TextBox ID="txtRazonSocial" runat="server" ReadOnly="true" />
<asp:Label ID="lblIDIncidencia" runat="server" /> <asp:Label ID="lblIDSolicitud" runat="server" /> <asp:Label ID="lblRazonSocial" runat="server" /> <asp:Label ID="lblOrden" runat="server" /><br />
<asp:DataGrid ID="grSolicitudes" runat="server" AutoGenerateColumns="false"><Columns>
<asp:ButtonColumn CommandName="Select" Text="Sel" /><asp:BoundColumn DataField="id_incidencia" HeaderText="Ticket" />
<asp:BoundColumn DataField="NoSolicitud" HeaderText="Id" /><asp:BoundColumn DataField="Orden" HeaderText="Orden" /><asp:BoundColumn DataField="RazonSocial" HeaderText="Cliente" />
</Columns></asp:DataGrid>
<asp:DataGrid ID="GrSolicitudesDist" runat="server" AutoGenerateColumns="false"><Columns>
<asp:ButtonColumn CommandName="Select" Text="Sel" /><dgc:CheckBoxColumn /><asp:BoundColumn DataField="Ticket" HeaderText="Ticket" />
<asp:BoundColumn DataField="NoSolicitud" HeaderText="Orden" /><asp:BoundColumn DataField="RazonSocial" HeaderText="Cliente" />
<asp:BoundColumn DataField="contacto" HeaderText="Contacto" /><asp:BoundColumn DataField="TipoEnvio" HeaderText="Tipo de envio" />
<asp:BoundColumn DataField="entidad" HeaderText="Entidad" /><asp:BoundColumn DataField="id_ordendistribucion" HeaderText="Id" />
</Columns></asp:DataGrid>
<asp:DropDownList ID="cboSolicitud" runat="server" Visible="false" />
<asp:DropDownList ID="Dropdownlist1" runat="server" Visible="false" />
</form>
</body>
</html>
