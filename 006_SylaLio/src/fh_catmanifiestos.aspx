<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_catmanifiestos" %>
<html>
<head runat="server"><title>Manifiestos</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Manifiestos" /> <asp:Label ID="lbMensaje" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="imgTerminaServicio" runat="server" ImageUrl="images/blank.gif" AlternateText="Terminar servicio" />
<asp:ImageButton ID="imgGenManifiesto" runat="server" ImageUrl="images/blank.gif" AlternateText="Manifiesto PDF" />
<asp:TextBox ID="txtBusqueda" runat="server" />
<asp:ImageButton ID="imgBuscar" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" /> <asp:Label ID="lblEstatus" runat="server" /><br />
<asp:DataGrid ID="GrManifiestos" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20"><Columns>
<asp:ButtonColumn CommandName="Select" Text="Sel" /><asp:BoundColumn DataField="NoManifiesto" HeaderText="Manifiesto" />
<asp:BoundColumn DataField="Fecha" HeaderText="Fecha" /><asp:BoundColumn DataField="Unidad" HeaderText="Unidad" />
<asp:BoundColumn DataField="Zona" HeaderText="Zona" /><asp:BoundColumn DataField="Operador" HeaderText="Operador" />
<asp:BoundColumn DataField="Est_Nombre" HeaderText="Estatus" /><asp:BoundColumn DataField="id_manifiesto" HeaderText="Id" />
<asp:BoundColumn DataField="TipoEnvio" HeaderText="Tipo de envio" />
</Columns></asp:DataGrid>
</form>
</body>
</html>
