<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_InventarioBarra" %>
<html>
<head runat="server"><title>Inventario</title></head>
<body>
<form id="form1" runat="server">
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" />
<asp:DropDownList ID="CBO_Filtro_Almacen" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CBO_Filtro_Almacen_SelectedIndexChanged" />
<asp:Label ID="lbMostrar" runat="server" Text="Mostrar" />
<asp:DropDownList ID="CBO_Existencia" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CBO_Existencia_SelectedIndexChanged">
<asp:ListItem Value="0" Text="Todos" />
<asp:ListItem Value="1" Text="Con existencia" />
</asp:DropDownList>
<asp:TextBox ID="TXT_FiltraItem" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:Label ID="lbSerie" runat="server" Text="Serie" />
<asp:TextBox ID="TXT_Serie" runat="server" />
<asp:Label ID="lbLote" runat="server" Text="Lote" />
<asp:TextBox ID="TXT_Lote" runat="server" />
<asp:ImageButton ID="ImageButton1" runat="server" ImageUrl="images/blank.gif" AlternateText="Lotes" OnClick="ImageButton1_Click" />
</form>
</body>
</html>
