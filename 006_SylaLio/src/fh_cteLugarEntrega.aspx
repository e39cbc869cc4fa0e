<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_CteLugarEntrega" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head runat="server"><title>Lugar de entrega</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Lugar de entrega" />
<br />
<asp:Label ID="lbLugarentrega" runat="server" Text="Lugar de entrega" />
<br />
<asp:Label ID="lbNumCliente" runat="server" Text="Cliente" />
<asp:TextBox ID="txtNoCte" runat="server" />
<br />
<asp:Label ID="lbRazonsocial" runat="server" Text="Razon social" />
<asp:TextBox ID="txtRazonSocial" runat="server" />
<br />
<asp:Label ID="lbDireccion" runat="server" Text="Direccion" />
<asp:TextBox ID="txtDireccion" runat="server" />
<br />
<asp:Label ID="lbCodigopostal" runat="server" Text="Codigo postal" />
<asp:TextBox ID="txtCPCliente" runat="server" />
<asp:ImageButton ID="btnBuscaCP" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar C.P." />
<br />
<asp:Label ID="lbColonia" runat="server" Text="Colonia" />
<asp:TextBox ID="txtColonia" runat="server" />
<asp:DropDownList ID="cboColonias" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="cboColonias_SelectedIndexChanged" /><br />
<asp:Label ID="lbEstado" runat="server" Text="Estado" />
<asp:DropDownList ID="cmbEstado" runat="server" OnSelectedIndexChanged="cmbEstado_SelectedIndexChanged" /><br />
<asp:Label ID="lbEntiDele" runat="server" Text="Ciudad" />
<asp:TextBox ID="txtCiudad" runat="server" />
<br />
<asp:Label ID="lbTelefono" runat="server" Text="Telefono" />
<asp:TextBox ID="txtTelefonoCte" runat="server" />
<br />
<asp:Label ID="lbFax" runat="server" Text="Fax" />
<asp:TextBox ID="txtFax" runat="server" />
<br />
<asp:Label ID="lbPais" runat="server" Text="Pais" />
<asp:DropDownList ID="cmbPais" runat="server" OnSelectedIndexChanged="cmbPais_SelectedIndexChanged" /><br />
<asp:TextBox ID="txtEstado" runat="server" Visible="false" />
<asp:TextBox ID="txtPais" runat="server" Visible="false" />
<asp:Label ID="lbContacto" runat="server" Text="Contacto" />
<asp:TextBox ID="txtContacto" runat="server" />
<br />
<asp:Label ID="lbTipo" runat="server" Text="Tipo" />
<asp:DropDownList ID="cmbTipoCliente" runat="server"><asp:ListItem Value="-1" Text="Sel." /><asp:ListItem Value="L" Text="Local" /><asp:ListItem Value="F" Text="Foraneo" /></asp:DropDownList><br />
<asp:Label ID="lbZona" runat="server" Text="Zona" />
<asp:DropDownList ID="cmbZona" runat="server" /><br />
<asp:Label ID="lbZonaCodigoPostal" runat="server" Text="Zona del C.P." />
<asp:DropDownList ID="cmbZonaCodPos" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbZonaCodPos_SelectedIndexChanged" /><br />
<asp:Label ID="lblDia" runat="server" Text="Dia" />
<asp:DropDownList ID="cmbDias" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value=",1," Text="Lunes" /><asp:ListItem Value=",2," Text="Martes" /><asp:ListItem Value=",3," Text="Miercoles" /><asp:ListItem Value=",4," Text="Jueves" /><asp:ListItem Value=",5," Text="Viernes" /><asp:ListItem Value=",6," Text="Sabado" /><asp:ListItem Value=",7," Text="Domingo" /></asp:DropDownList><br />
<asp:Label ID="lblFechaInicio" runat="server" Text="Fecha inicio" />
<ww:jQueryDatePicker ID="da_FechaInicio" runat="server" />
<asp:Label ID="lblHoraInicio" runat="server" Text="Hora inicio" />
<tms:AdvTimeEdit ID="Ed_TimeInicio" runat="server" /><br />
<asp:Label ID="lblFechaTermino" runat="server" Text="Fecha termino" />
<ww:jQueryDatePicker ID="da_FechaTermino" runat="server" />
<asp:Label ID="lblHoraTermino" runat="server" Text="Hora termino" />
<tms:AdvTimeEdit ID="Ed_TimeFin" runat="server" /><br />
<asp:Label ID="lblConfirmada" runat="server" Text="Confirmada" />
<asp:CheckBox ID="Confirmada" runat="server" /><br />
<asp:DataGrid ID="Gr_LugarEntrega" runat="server" />
<asp:DataGrid ID="Grd_ClienteVentanilla" runat="server" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
