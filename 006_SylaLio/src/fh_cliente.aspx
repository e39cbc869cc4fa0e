<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_Cliente" %>
<html>
<head runat="server"><title>Cliente</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Cliente" />
<br />
<asp:Label ID="lbCliente" runat="server" Text="Cliente" />
<br />
<asp:Label ID="lbNumero" runat="server" Text="Numero" />
<asp:TextBox ID="txtNoCte" runat="server" />
<br />
<asp:Label ID="lbRazonSocial" runat="server" Text="Razon social" />
<asp:TextBox ID="txtRazonSocial" runat="server" />
<br />
<asp:Label ID="lblRFC" runat="server" Text="RFC" />
<asp:TextBox ID="txtRFC" runat="server" />
<br />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" />
<asp:DropDownList ID="cmbEstatusCliente" runat="server" /><br />
<asp:Label ID="lbDireccion" runat="server" Text="Direccion" />
<asp:TextBox ID="txtDireccion" runat="server" />
<br />
<asp:Label ID="lbCodigoPostal" runat="server" Text="Codigo postal" />
<asp:TextBox ID="txtCPCliente" runat="server" />
<asp:ImageButton ID="btnBuscaCP" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar C.P." />
<br />
<asp:Label ID="lbColonia" runat="server" Text="Colonia" />
<asp:TextBox ID="txtColonia" runat="server" />
<asp:DropDownList ID="cboColonias" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="cboColonias_SelectedIndexChanged" /><br />
<asp:Label ID="lbEstado" runat="server" Text="Estado" />
<asp:DropDownList ID="cmbEstado" runat="server" /><br />
<asp:Label ID="lbEntiDelega" runat="server" Text="Ciudad" />
<asp:TextBox ID="txtCiudad" runat="server" />
<br />
<asp:Label ID="lbTelefono" runat="server" Text="Telefono" />
<asp:TextBox ID="txtTelefonoCte" runat="server" />
<asp:TextBox ID="txtFax" runat="server" />
<br />
<asp:Label ID="lbPais" runat="server" Text="Pais" />
<asp:DropDownList ID="cmbPais" runat="server" OnSelectedIndexChanged="cmbPais_SelectedIndexChanged" /><br />
<asp:Label ID="lbTipoCliente" runat="server" Text="Tipo de cliente" />
<asp:DropDownList ID="cmbClienteTipo" runat="server" OnSelectedIndexChanged="cmbClienteTipo_SelectedIndexChanged" /><br />
<asp:TextBox ID="txtTipoCte" runat="server" Visible="false" />
<asp:TextBox ID="txtPais" runat="server" Visible="false" />
<asp:TextBox ID="txtCteLocal" runat="server" Visible="false" />
<asp:Label ID="lbContacto" runat="server" Text="Contacto" />
<asp:TextBox ID="txtContacto" runat="server" />
<br />
<asp:Label ID="lblZona" runat="server" Text="Zona" />
<asp:TextBox ID="txtZona" runat="server" />
<br />
<asp:Label ID="lblClienteGrupo" runat="server" Text="Grupo de clientes" Visible="false" />
<asp:DropDownList ID="cmbClienteGrupo" runat="server" Visible="false" /><br />
<asp:Label ID="lblMensajexxx" runat="server" Text="" />
<asp:ImageButton ID="imgSi" runat="server" ImageUrl="images/blank.gif" AlternateText="Si" Visible="false" />
<asp:ImageButton ID="imgNo" runat="server" ImageUrl="images/blank.gif" AlternateText="No" Visible="false" />
<asp:ImageButton ID="imgSiActualiza" runat="server" ImageUrl="images/blank.gif" AlternateText="Si" Visible="false" />
<asp:ImageButton ID="imgNoAcutaliza" runat="server" ImageUrl="images/blank.gif" AlternateText="No" Visible="false" />
<br />
<asp:ImageButton ID="inmgAgregaEntregaLugar" runat="server" ImageUrl="images/blank.gif" AlternateText="Lugar de entrega" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:DropDownList ID="CBOMensajes" runat="server" Visible="false" />
</form>
</body>
</html>
