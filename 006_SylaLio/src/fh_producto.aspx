<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_producto" %>
<html>
<head runat="server"><title>Producto</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Producto" /><br />
<asp:Label ID="lbProducto" runat="server" Text="Producto" /><br />
<asp:Label ID="lbProducto2" runat="server" Text="Clave" /> <asp:TextBox ID="txtNoProducto" runat="server" /><br />
<asp:Label ID="lblDescripcionEspañol" runat="server" Text="Descripcion espanol" /> <asp:TextBox ID="txtDescripcionES" runat="server" /><br />
<asp:Label ID="lbDescripcion" runat="server" Text="Descripcion" /> <asp:TextBox ID="txtDescripcion" runat="server" /><br />
<asp:Label ID="lblDescripcionPortugues" runat="server" Text="Descripcion portugues" /> <asp:TextBox ID="txtDescripcionPT" runat="server" /><br />
<asp:Label ID="lbFamilia" runat="server" Text="Familia" /> <asp:DropDownList ID="cboFamilia" runat="server" /><br />
<asp:Label ID="lbMocItemGroup" runat="server" Text="Coleccion" /> <asp:TextBox ID="txtColeccion" runat="server" /><br />
<asp:Label ID="lbMocItemType" runat="server" Text="Subcoleccion" /> <asp:TextBox ID="txtSubColeccion" runat="server" /><br />
<asp:Label ID="lbCostUnit" runat="server" Text="Costo" /> <asp:TextBox ID="txtCosto" runat="server" /><br />
<asp:Label ID="lbPesoUnitario" runat="server" Text="Peso unitario" /> <asp:TextBox ID="txtPesoUnitario" runat="server" /><br />
<asp:Label ID="lbMedida" runat="server" Text="Medida" /> <asp:TextBox ID="txtMedida" runat="server" /><br />
<asp:Label ID="lbBussinesUnit" runat="server" Text="Grupo" /> <asp:DropDownList ID="cboGrupo" runat="server" /><br />
<asp:Label ID="lbSerie" runat="server" Text="Serie" /> <asp:CheckBox ID="chkSerie" runat="server" /><br />
<asp:Label ID="lbMinimo" runat="server" Text="Minimo" /> <asp:TextBox ID="txtMinimo" runat="server" /><br />
<asp:Label ID="lbMaximo" runat="server" Text="Maximo" /> <asp:TextBox ID="txtMaximo" runat="server" /><br />
<asp:Label ID="lbComportamiento" runat="server" Text="Comportamiento" /> <asp:DropDownList ID="cbo_Comportamiento" runat="server">
<asp:ListItem Value="N" Text="Ninguno" /><asp:ListItem Value="L" Text="Lote" /><asp:ListItem Value="S" Text="Serie" /><asp:ListItem Value="T" Text="Lote y serie" />
</asp:DropDownList><br />
<asp:Label ID="lbMarca" runat="server" Text="Marca" /> <asp:DropDownList ID="cboMarca" runat="server" /><br />
<asp:Label ID="lbModelo" runat="server" Text="Modelo" /> <asp:TextBox ID="txtModelo" runat="server" /><br />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" /> <asp:DropDownList ID="cboAlmacen" runat="server" /><br />
<asp:Label ID="lblcompany" runat="server" Text="Compania" /> <asp:TextBox ID="txtCompany" runat="server" /><br />
<asp:Label ID="lbConteReal" runat="server" Text="Contenido real" /> <asp:TextBox ID="txtConteReal" runat="server" /><br />
<asp:Label ID="lbNumeroCajas" runat="server" Text="Numero de cajas" /> <asp:TextBox ID="txtnumerocajas" runat="server" /><br />
<asp:Label ID="lbTemporada" runat="server" Text="Temporada" /> <asp:TextBox ID="txtTemporada" runat="server" /><br />
<asp:Label ID="lbdepartamento" runat="server" Text="Departamento" /> <asp:TextBox ID="txtdepartamento" runat="server" /><br />
<asp:Label ID="lblArancel" runat="server" Text="Fraccion arancelaria" /> <asp:TextBox ID="txtArancel" runat="server" /><br />
<asp:Label ID="lbObservaciones" runat="server" Text="Observaciones" /> <asp:TextBox ID="txtObservaciones" runat="server" /><br />
<asp:Label ID="lblUpc" runat="server" Text="UPC" Visible="false" /> <asp:TextBox ID="txtUpc" runat="server" Visible="false" /><br />
<asp:Label ID="lblMaterialPeligroso" runat="server" Text="Material peligroso" Visible="false" /> <asp:TextBox ID="txtMaterialPeligroso" runat="server" Visible="false" /><br />
<asp:Label ID="lblTelEmergenciaMEX" runat="server" Text="Telefono emergencia MEX" Visible="false" /> <asp:TextBox ID="txtTelEmergenciaMEX" runat="server" Visible="false" /><br />
<asp:Label ID="lblTelEmergenciaUSA" runat="server" Text="Telefono emergencia USA" Visible="false" /> <asp:TextBox ID="txtTelEmergenciaUSA" runat="server" Visible="false" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
